using UnityEngine;

/// <summary>
/// The in-game tutorial: one screen per stage, in TutorialStates order. Each stage ends when the
/// player does what it asks; after the last it is finished and stored.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    public static TutorialHandler Instance;

    public GameObject[] Screens;

    public bool Tutorial;
    public TutorialStates CurrentStage;

    public enum TutorialStates
    {
        Joystick,
        Jump,
    }

    void Awake()
    {
        Instance = this;
        Tutorial = PlayerPrefs.GetInt("TutorialFinished", 0) == 1 ? false : true;
    }

    void Start()
    {
        for (int i = 0; i < Screens.Length; i++)
        {
            Screens[i].SetActive(false);
        }

        if (Tutorial)
        {
            Screens[(int)CurrentStage].SetActive(true);
        }
    }

    public void NextTutorialStage(TutorialStates State)
    {
        if (Tutorial == false || State != CurrentStage)
        {
            return;
        }

        Screens[(int)State].SetActive(false);

        if ((int)State + 1 < Screens.Length)
        {
            CurrentStage = State + 1;
            Screens[(int)CurrentStage].SetActive(true);
        }
        else
        {
            Tutorial = false;
            PlayerPrefs.SetInt("TutorialFinished", 1);
            Debug.Log("Finished in-game tutorial!");
        }
    }
}
