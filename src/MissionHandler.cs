/*
 * Holds the mission list, the active mission and the popup that announces missions. Awake gives
 * each mission a random reward and clones the button template eight times, and each clone shows a
 * mission the player can pick. Selecting a mission resets its progress and shows its info.
 * CheckMission counts matching events, then completes the mission, pays the reward and replaces
 * the button that selected it with a fresh clone. With no active mission, ShowMissionInfo opens
 * the mission selection menu instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionHandler : MonoBehaviour
{
    public static MissionHandler Instance;

    public GameObject UIButtonTemplate;
    public Animator MissionPopAni;

    public Text MissionPopTitleText, MissionPopCoinText;
 
    public Mission[] Missions;
    public Mission CurrentMission;
    [HideInInspector]
    public GameObject MissionUIButton;

    public bool HasMission;

	void Awake ()
    {
        Instance = this;

        // Integer Random.Range excludes its upper bound, so rewards run from 3 to 9 coins.
        for (int i = 0; i < Missions.Length; i++)
        {
            // Giving it an random amount of reward
            Missions[i].MissionReward = Random.Range(3, 10);
        }

        // Creating ui elements for the mission hdr
        for (int i = 0; i < 8; i++)
        {
            var g = Instantiate(this.UIButtonTemplate, Vector3.zero, Quaternion.identity);
            // Each clone is parented under the template's parent so it lands in the same UI
            // container, and it is activated even if the template is inactive.
            g.transform.parent = this.UIButtonTemplate.transform.parent;
            g.SetActive(true);
        }
    }

    void Start()
    {
        // Pick random mission
        SelectMission(Missions[Random.Range(0, Missions.Length)]);
    }

    public void SelectMission(Mission M, GameObject G = null)
    {
        // G is null when the mission is picked at start, so DestroyUIButton later has no button to
        // replace.
        this.MissionUIButton = G;

        this.CurrentMission = M;
        // Progress is reset so that a mission picked again starts from zero.
        this.CurrentMission.CurrentAmount = 0;
        this.HasMission = true;

        UIHandler.Instance.HideAllMenus();

        ShowMissionInfo();

        // The title is set after ShowMissionInfo, so the popup reads "New Mission!" with the
        // mission description below it.
        MissionPopTitleText.text = "New Mission!";
    }

    public void CheckMission(MissionEnum MissionEnum)
    {
        if (HasMission && MissionEnum == CurrentMission.MissionEnum)
        {
            bool Complete = false;

			AudioManager.Instance.PlayCoinSound (3);

            this.CurrentMission.CurrentAmount++;

            // Only Collect_Coins needs several events. For example, with Amount 5 it completes on
            // the fifth coin, while every other mission completes on its first matching event.
            if (this.CurrentMission.MissionEnum == MissionEnum.Collect_Coins)
            {
                if (CurrentMission.CurrentAmount >= CurrentMission.Amount)
                {
                    Complete = true;                    
                }
            }
			else
            {
                Complete = true;
            }

            if (Complete)
            {
                Debug.Log("Mission Complete");

				DestroyUIButton ();

                // Clearing HasMission stops further counting and makes ShowMissionInfo open the
                // selection menu.
                this.HasMission = false;

                GameManager.Instance.AddGold(this.CurrentMission.MissionReward);

                // Between 20 and 29 coin particles are emitted from the settings menu's position.
                UIParticleHandler.Instance.ShowParticles(UIParticleHandler.sprites.Coin,Random.Range(20,30), UIHandler.Instance.MENU_Settings.GetComponent<RectTransform>().position);

                MissionPopAni.SetTrigger("Show");
                MissionPopTitleText.text = "Mission Completed";
                MissionPopCoinText.text = "+" + this.CurrentMission.MissionReward.ToString() + " Coins!";
            }
        }
    }

    public void ShowMissionInfo()
    {        
        if (HasMission)
        {
            MissionPopAni.SetTrigger("Show");        
            MissionPopTitleText.text = this.CurrentMission.MissionTitle.ToString();
            MissionPopCoinText.text = this.CurrentMission.MissionDescription.ToString();
        }
        else
        {
            UIHandler.Instance.ShowMenuSelectMission();
            AudioManager.Instance.PlayClick();
        }
    }

    public void DestroyUIButton()
    {
		// Destroying old ui button, instantiating new one
		if (MissionUIButton != null)
		{
			// The old button is destroyed and a new clone takes its place, so the number of
			// buttons stays the same.
			Destroy (MissionUIButton);

			var g = Instantiate(this.UIButtonTemplate, Vector3.zero, Quaternion.identity);
			g.transform.parent = this.UIButtonTemplate.transform.parent;
			g.SetActive(true);
		}
    }

    public enum MissionEnum
    {
        Lobby_Ride_Yellow =0,
        Lobby_Ride_Green =1,

        Waterpark_Ride_Yellow =2,
        Waterpark_Ride_Blue =3,
        Waterpark_Ride_Red=4,
        Waterpark_Ride_Wood=5,
        Waterpark_Ride_Green=6,
        Waterpark_Ride_Orange =7,
        Waterpark_Ride_Coaster = 8,

        RaceSlides_Ride_Red=9,
        RaceSlides_Ride_Blue=10,
        RaceSlides_Ride_Yellow=11,
        RaceSlides_Ride_Orange=12,
        RaceSlides_Ride_Wood=13,


        Boat_Jump_Island_1=14,
        Boat_Jump_Island_2=15,
        Boat_Jump_PierLightHouse=16,
        Collect_Coins=17,
    }

    public enum MissionType
    {        
        RideSlide =0,
        CollectCoin=1,
        CollectItem=2,
        EnterTrigger =3,
    }
}
