/// <summary>
/// Holds one mission's texts, MissionEnum key, goal Amount, progress and reward.
/// </summary>
[System.Serializable]
public class Mission
{
    public string MissionTitle;
    public string MissionDescription;
    public MissionHandler.MissionEnum MissionEnum;
    public int Amount;
    public int CurrentAmount;
    public int MissionReward;
}
