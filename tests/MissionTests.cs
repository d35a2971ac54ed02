using UnityEngine;
using Xunit;

public class MissionTests
{
    [Fact]
    public void TwoCoinsCompleteACoinMissionOfTwoAndPayItsReward()
    {
        Park.Load();
        Mission coins = new Mission { MissionTitle = "Coins", MissionDescription = "Collect 2 coins", MissionEnum = MissionHandler.MissionEnum.Collect_Coins, Amount = 2, MissionReward = 7 };
        MissionHandler.Instance.SelectMission(coins);

        Park.Enter("Coin");
        Assert.True(MissionHandler.Instance.HasMission);
        Park.Enter("Coin");

        Assert.False(MissionHandler.Instance.HasMission);
        Assert.Equal(2 + 2 + 7, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("11", GameManager.Instance.UI_Gold.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("+7 Coins!", MissionHandler.Instance.MissionPopCoinText.text);
    }
}
