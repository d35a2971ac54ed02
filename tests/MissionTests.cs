/*
 * Checks how missions are offered, chosen and paid. Pick loads a fresh park, where Park.Load has
 * wiped PlayerPrefs so gold starts at 0, and swaps the scene's mission for one of a chosen kind
 * and amount that pays 7 coins. Each test then reports events through CheckMission or coin
 * triggers, and reads the popup texts, the selection menu's buttons and the Gold pref.
 */
using UnityEngine;
using Xunit;

public class MissionTests
{
    static MissionHandler M => MissionHandler.Instance;

    /// <summary>
    /// Returns the mission so a test can read its CurrentAmount afterwards.
    /// </summary>
    static Mission Pick(MissionHandler.MissionEnum kind, int amount = 1)
    {
        Park.Load();
        Mission mission = new Mission { MissionTitle = "T", MissionDescription = "D", MissionEnum = kind, Amount = amount, MissionReward = 7 };
        M.SelectMission(mission);
        return mission;
    }

    [Fact]
    public void ButtonsShowMissionsAndACompletedPickPaysAndIsReplaced()
    {
        Park.Load();
        Assert.True(M.HasMission);
        Assert.Equal("New Mission!", M.MissionPopTitleText.text);
        Assert.Equal(M.CurrentMission.MissionDescription, M.MissionPopCoinText.text);
        Assert.All(M.Missions, m => Assert.InRange(m.MissionReward, 3, 9));

        M.HasMission = false;
        M.ShowMissionInfo();
        Assert.True(UIHandler.Instance.MENU_SelectMission.activeSelf);
        PlayerLoop.RunFrame();
        MissionButton[] buttons = UIHandler.Instance.MENU_SelectMission.GetComponentsInChildren<MissionButton>();
        Assert.Equal(8, buttons.Length);
        // Title and reward texts are compared joined, so a title T with reward 7 must read T7.
        Assert.All(buttons, b => Assert.Equal(b.Mission.MissionTitle + b.Mission.MissionReward, b.Title.text + b.Reward.text));

        buttons[0].Mission = M.Missions[1];
        buttons[0].OnClick();
        Assert.Same(M.Missions[1], M.CurrentMission);
        Assert.Equal("New Mission!", M.MissionPopTitleText.text);
        Assert.False(UIHandler.Instance.MENU_SelectMission.activeSelf);

        // Gold was 0, so after completion it must equal the reward exactly.
        M.CheckMission(M.Missions[1].MissionEnum);
        Assert.Equal(M.Missions[1].MissionReward, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("Mission Completed", M.MissionPopTitleText.text);
        Assert.Equal("+" + M.Missions[1].MissionReward + " Coins!", M.MissionPopCoinText.text);
        // A destroyed Unity object converts to false, so completing the mission is expected to
        // destroy the old buttons; reopening the menu must build eight new ones.
        Assert.False(buttons[0]);
        UIHandler.Instance.ShowMenuSelectMission();
        Assert.Equal(8, UIHandler.Instance.MENU_SelectMission.GetComponentsInChildren<MissionButton>().Length);
    }

    [Fact]
    public void TwoCoinsCompleteACoinMissionOfTwoAndPayItsRewardOnce()
    {
        Pick(MissionHandler.MissionEnum.Collect_Coins, 2);

        Park.Enter("Coin");
        Assert.True(M.HasMission);
        Park.Enter("Coin");
        Park.Enter("Coin");

        Assert.False(M.HasMission);
        // Each of the three coins pays 2 gold and the reward of 7 is paid once: 3 * 2 + 7 = 13,
        // also shown in the gold label.
        Assert.Equal(3 * 2 + 7, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("13", GameManager.Instance.UI_Gold.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("+7 Coins!", M.MissionPopCoinText.text);
    }

    [Fact]
    public void OtherMissionsCompleteOnTheirFirstEventAndPayOnce()
    {
        Pick(MissionHandler.MissionEnum.Boat_Jump_Island_1, 3);
        M.CheckMission(MissionHandler.MissionEnum.Boat_Jump_Island_1);
        M.CheckMission(MissionHandler.MissionEnum.Boat_Jump_Island_1);

        Assert.False(M.HasMission);
        Assert.Equal(7, PlayerPrefs.GetInt("Gold"));
    }

    [Fact]
    public void EventsOfAnotherKindChangeNothing()
    {
        Mission mission = Pick(MissionHandler.MissionEnum.Waterpark_Ride_Red);
        M.CheckMission(MissionHandler.MissionEnum.Waterpark_Ride_Blue);

        Assert.True(M.HasMission);
        Assert.Equal(0, mission.CurrentAmount);
        Assert.Equal(0, PlayerPrefs.GetInt("Gold"));
    }
}
