/*
 * Runs a one-time lobby tutorial that steps through a series of screens while flying the camera to
 * each screen's viewpoint. Awake reads a PlayerPrefs flag to decide whether the tutorial runs, and
 * Start hides everything and then starts it. Update moves the camera and only allows a click once
 * the camera has arrived, and NextTutorialStage either advances to the next screen or ends the
 * tutorial. While the tutorial is active the camera's own movement component is disabled.
 * FinishTutorial turns it back on and stores completion so later launches skip the tutorial.
 */
using UnityEngine;
using Firebase.Analytics;

public class LobbyTutorial : MonoBehaviour
{
    public static LobbyTutorial Instance;
 
    public TutorialPart[] TutorialParts;
    public bool TutorialReadyForClick;

    public GameObject TutorialParent;

    public bool Tutorial;
    public int TutorialIndex;

    void Awake()
    {
        Instance = this;                
        // Tutorial is true unless the stored flag is exactly 1. A missing key reads as 0, so a
        // first launch runs the tutorial.
        Tutorial = PlayerPrefs.GetInt("LobbyTutorialFinished", 0) == 1 ? false : true;
    }

    void Start()
    {
        // The parent and all screens are hidden before StartTutorial, so nothing stays visible
        // when the tutorial is already finished.
        this.TutorialParent.SetActive(false);
        CloseAll();                
        StartTutorial();
    }

    public void StartTutorial()
    {
        if (Tutorial)
        {            
           
            // Camera movement is switched off so that only Update positions the camera during the
            // tutorial.
            CameraMovement.Instance.enabled = false;            
            TutorialParent.SetActive(true);
            CloseAll();

            TutorialIndex = 0;
            TutorialParts[TutorialIndex].Screen.SetActive(true);
            FirebaseAnalytics.LogEvent("Gameplay", new Parameter("Tutorial", "Tutorial started"));
        }
    }

    public void FinishTutorial()
    {        
        // The guard makes a repeated call do nothing, so the completion flag and analytics event
        // are written once per run.
        if (Tutorial)
        {
            CameraMovement.Instance.enabled = true;
                  
            Tutorial = false;
            TutorialIndex = 0;
            TutorialParent.SetActive(false);
            Debug.Log("Finished tutorial!");
            
            PlayerPrefs.SetInt("LobbyTutorialFinished", 1);

            FirebaseAnalytics.LogEvent("Gameplay", new Parameter("Tutorial", "Tutorial finished"));
        }        
    }

    void Update()
    {   
        if (Tutorial)
        {          
            // Position moves at a constant 25 units per second, while each Euler angle lerps by
            // deltaTime*4 of the remaining gap per frame. A target 10 units away is reached in 0.4
            // s, while the rotation eases in gradually.
            CameraMovement.Instance.transform.position = Vector3.MoveTowards(CameraMovement.Instance.transform.position, TutorialParts[TutorialIndex].CameraPosition.position, Time.deltaTime * 25);
            CameraMovement.Instance.transform.eulerAngles = new Vector3(Mathf.LerpAngle(CameraMovement.Instance.transform.eulerAngles.x, TutorialParts[TutorialIndex].CameraPosition.eulerAngles.x, Time.deltaTime * 4), Mathf.LerpAngle(CameraMovement.Instance.transform.eulerAngles.y, TutorialParts[TutorialIndex].CameraPosition.eulerAngles.y, Time.deltaTime * 4), Mathf.LerpAngle(CameraMovement.Instance.transform.eulerAngles.z, TutorialParts[TutorialIndex].CameraPosition.eulerAngles.z, Time.deltaTime * 4));

            // Clicks are accepted only within 0.5 units of the target, and the flag clears again
            // if the camera is farther away.
            if (Vector3.Distance(CameraMovement.Instance.transform.position, TutorialParts[TutorialIndex].CameraPosition.position) < 0.5f)        
            {                
                TutorialReadyForClick = true;
            }
            else
            {
                TutorialReadyForClick = false;
            }
        }       
    }

    public void CloseAll()
    {
        for (int i = 0; i < TutorialParts.Length; i++)
        {
            TutorialParts[i].Screen.SetActive(false);
        }
    }

    public void NextTutorialStage()
    {
        if (Tutorial && TutorialReadyForClick)
        {            
            CloseAll();
            TutorialIndex++;

            // Index 7 is skipped: advancing from 6 goes straight to 8, so part 7's screen is never
            // shown through this method.
            if (TutorialIndex == 7)
            {
                TutorialIndex++;
            }
            // Clearing the flag makes the next click wait until Update sees the camera near the
            // new stage's target.
            TutorialReadyForClick = false;

            // Once the index passes the last part, the tutorial finishes instead of showing a
            // screen.
            if (TutorialIndex < TutorialParts.Length)
            {
                TutorialParts[TutorialIndex].Screen.SetActive(true);                
            }
            else
            {
                FinishTutorial();
            }
        }       
    }
}
