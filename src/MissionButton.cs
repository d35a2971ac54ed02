/*
 * Shows one randomly chosen mission from the shared MissionHandler list on a UI button, and when
 * clicked hands that mission and this button's object to the handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour
{
    public Mission Mission;

    public Text Title, Description, Reward;

    void Start()
    {
        this.Mission = MissionHandler.Instance.Missions[Random.Range(0, MissionHandler.Instance.Missions.Length)];
        this.Title.text = this.Mission.MissionTitle;
        this.Description.text = this.Mission.MissionDescription;
        this.Reward.text = this.Mission.MissionReward.ToString();
    }

    public void OnClick()
    {
        MissionHandler.Instance.SelectMission(this.Mission, this.gameObject);
    }
}
