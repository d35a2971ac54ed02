/*
 * Keeps a fixed table of local notifications, each with a title, body, group and finish time, and
 * mirrors it to the device's notification service. Pausing the app schedules every entry whose
 * finish time is still ahead, and regaining focus cancels those entries. Start fills entry 12 with
 * a reminder due one day later and reads the player's opt-out. When notifications are off,
 * scheduling does nothing.
 */
using System;
using UnityEngine;
using Services;

public class NotificationsHandler : MonoBehaviour
{
    public static NotificationsHandler Instance;

    public bool UseNotifications = true;

    public NotificationClass[] Notifications = new NotificationClass[13];

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        DateTime time = DateTime.Now;

        // 1440 minutes is 24 hours.
        time = time.AddMinutes(1440);

        // AddNotification only updates an existing entry, so this takes effect only if slot 12
        // already holds an object.
        Instance.AddNotification(12, "Your waterslides are waiting!", "Play now and race down the new slides!", "Group_PlayAgain", time);

        // A stored 0 turns notifications off; a missing key or 1 leaves them on.
        this.UseNotifications = PlayerPrefs.GetInt("UseNotifications", 1) == 0 ? false : true;

        if (!this.UseNotifications)
        {
            CancelAllNotifications();
        }
    }

    public void CancelAllNotifications()
    {
        for (int i = 0; i < Notifications.Length; i++)
        {
            // Now minus FinTime is negative while the finish time is still ahead, so only pending
            // entries are cancelled.
            var timeSpan = DateTime.Now.Subtract(Notifications[i].FinTime);
            var negSeconds = (int)timeSpan.TotalSeconds;

            if (negSeconds < 0)
            {
                // Cancelled at the device only; the next pause schedules it again.
                CancelNotification(i);
            }
        }
    }

    public void CancelNotification(int ID)
    {
        NotificationCentre.Cancel(ID);
    }

    public void SetNotification(int ID, string Title, string Body, string Group, int Seconds)
    {
        if (UseNotifications)
        {
          // cancel notification
            CancelNotification(ID);

            // Abs makes a negative input count as positive. The loops then split it into hours,
            // minutes and seconds, so 3725 s becomes 1 h 2 min 5 s.
            var secondsToAdd = Mathf.Abs(Seconds);
            var minutesToAdd = 0;
            var hoursToAdd = 0;

            while (secondsToAdd >= 60)
            {
                secondsToAdd -= 60;
                minutesToAdd++;
            }

            while (minutesToAdd >= 60)
            {
                minutesToAdd -= 60;
                hoursToAdd += 1;
            }

            var timer = new TimeSpan(hoursToAdd, minutesToAdd, secondsToAdd);

            NotificationCentre.Schedule(ID, Title, Body, Group, timer);
        }
    }

    public void AddNotification(int ID, string Title, string Body, string Group, DateTime FinTime)
    {
        if (Notifications[ID] != null)
        {
            Notifications[ID].Title = Title;
            Notifications[ID].Body = Body;
            Notifications[ID].Group = Group;
            Notifications[ID].FinTime = FinTime;
        }
    }

    void Update()
    {
        // Pressing Space runs the same scheduling as pausing the app.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetupNotifications();
        }
    }

    public void SetupNotifications()
    {
        for (int i = 0; i < Notifications.Length; i++)
        {
            // Entries with an empty title are skipped.
            if(Notifications[i].Title.Length > 0)
            {
                var timeSpan = DateTime.Now.Subtract(Notifications[i].FinTime);
                // secondsLeft is the time remaining until FinTime: a FinTime 90 s ahead gives a
                // span of -90 and secondsLeft 90.
                var secondsLeft = (int)Mathf.Abs((float)timeSpan.TotalSeconds);

                var negSeconds = (int)timeSpan.TotalSeconds;

                if (negSeconds < 0)
                {
                    Instance.SetNotification(i, Notifications[i].Title, Notifications[i].Body, Notifications[i].Group, secondsLeft);
                }
            }                      
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Regaining focus cancels pending notifications, and the next pause schedules them again.
        if (hasFocus)
        {
            CancelAllNotifications();
        }
    }
       
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SetupNotifications();
        }
    }
}
