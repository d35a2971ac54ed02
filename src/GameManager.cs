using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public bool Paused;

    // Set by the EnterSlide and EnterCoaster prompts.
    public Slide SelectedSlide;
    public bool IsRacing;
    public bool IsRollerCoaster;
    public float SlideFinishDistance;

    // The ride that runs, or null.
    public Slide CurrentSlide;
    public SlidePositions CurrentSlidePosition;

    // The gold counter; its Text shows the stored gold.
    public Transform UI_Gold;

    public enum SlidePositions
    {
        Sitting,
        Lying,
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        AddGold(0);
    }

    public void AddGold(int Amount)
    {
        PlayerPrefs.SetInt("Gold", PlayerPrefs.GetInt("Gold") + Amount);
        UI_Gold.GetComponent<Text>().text = PlayerPrefs.GetInt("Gold").ToString();
    }

    /// <summary>
    /// The Enter Slide and coaster buttons: the player rides the selected slide.
    /// </summary>
    public void StartSlide()
    {
        PlayerController Player = PlayerController.Instance;

        UIHandler.Instance.HideUI(IsRollerCoaster ? UIHandler.Instance.UI_EnterCoaster : UIHandler.Instance.UI_EnterSlide);

        CurrentSlide = SelectedSlide;
        CurrentSlidePosition = CurrentSlide.Position;

        Player.DisablePlayer();
        CurrentSlide.Ride(Player.Tr, SlideFinishDistance);

        Player.SlideObjects.SetActive(IsRollerCoaster == false);
        Player.CoasterObjects.SetActive(IsRollerCoaster);

        if (Player.MultiplayerCharacter != null)
        {
            if (IsRollerCoaster)
            {
                Player.MultiplayerCharacter.SpawnCart();
            }
            else
            {
                Player.MultiplayerCharacter.SpawnSlide();
            }
        }
    }

    /// <summary>
    /// Ends the ride that runs and counts its mission. Without a ride it does nothing.
    /// </summary>
    public void FinishSlide()
    {
        if (CurrentSlide == null)
        {
            return;
        }

        PlayerController Player = PlayerController.Instance;

        Player.SlideObjects.SetActive(false);
        Player.CoasterObjects.SetActive(false);

        if (Player.MultiplayerCharacter != null)
        {
            if (IsRollerCoaster)
            {
                Player.MultiplayerCharacter.DisableCart();
            }
            else
            {
                Player.MultiplayerCharacter.DisableSlide();
            }
        }

        CurrentSlide.Release();
        MissionHandler.MissionEnum Mission = CurrentSlide.Mission;

        CurrentSlide = null;

        MissionHandler.Instance.CheckMission(Mission);
    }
}
