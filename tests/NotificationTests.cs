using System;
using Services;
using UnityEngine;
using Xunit;

public class NotificationTests
{
    static void Pause() => NotificationsHandler.Instance.SendMessage("OnApplicationPause", true);

    [Fact]
    public void PauseSchedulesTheDailyReminderAndFocusCancelsIt()
    {
        Park.Load();
        Pause();
        NotificationCentre.Notification reminder = Assert.Single(NotificationCentre.Scheduled);
        Assert.Equal(12, reminder.Id);
        Assert.Equal("Your waterslides are waiting!", reminder.Title);
        Assert.Equal("Group_PlayAgain", reminder.Group);
        // The one-minute slack covers the time passed between scheduling and this check.
        Assert.InRange(reminder.FireTime - DateTime.Now, TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(24));

        NotificationsHandler.Instance.SendMessage("OnApplicationFocus", true);
        Assert.Empty(NotificationCentre.Scheduled);

        Pause();
        Assert.Equal(12, Assert.Single(NotificationCentre.Scheduled).Id);
    }

    [Fact]
    public void NothingIsScheduledWhenTurnedOff()
    {
        PlayerPrefs.SetInt("UseNotifications", 0);
        // prefs: true keeps the pref set above, which Load would otherwise wipe.
        Park.Load(prefs: true);
        Pause();
        Assert.Empty(NotificationCentre.Scheduled);
    }

    [Fact]
    public void ANotificationWhoseTimeHasPassedIsNotScheduled()
    {
        Park.Load();
        NotificationsHandler.Instance.AddNotification(3, "Past", "Gone", "Group_Past", DateTime.Now.AddMinutes(-5));
        Pause();
        Assert.Equal(12, Assert.Single(NotificationCentre.Scheduled).Id);
    }
}
