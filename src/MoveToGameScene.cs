/*
 * Loads scene 1 in the background behind a progress bar and holds activation until loading is
 * nearly done, the screen fade-in has finished and the user has given permission. GivePermission
 * stores the flag that the coroutine polls every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoveToGameScene : MonoBehaviour
{
    private AsyncOperation sceneAO = null;
    [SerializeField]
    private Slider loadingProgbar;
    [SerializeField]
    private Text loadingText;

    private const float LOAD_READY_PERCENTAGE = 0.9f;

    public GameObject PermissionPopUp;

    void Start()
    {
        this.PermissionPopUp.SetActive(false);
        StartCoroutine(go());
    }

    IEnumerator go()
    {
        loadingText.text = "LOADING...";

        this.sceneAO = SceneManager.LoadSceneAsync(1);
        // With activation held, Unity stops progress at 0.9 and isDone stays false, so the loop
        // keeps running until activation is allowed.
        this.sceneAO.allowSceneActivation = false;

        while (!this.sceneAO.isDone)
        {
            this.loadingProgbar.value = this.sceneAO.progress;

            // The allowSceneActivation check keeps this block from running again in the frames
            // before the scene switches.
            if (this.sceneAO.progress >= LOAD_READY_PERCENTAGE && !this.sceneAO.allowSceneActivation)
            {
                this.loadingProgbar.value = 1;
                this.loadingText.text = "READY!!";

                ScreenFader Sf = FindObjectOfType<ScreenFader>();
                Sf.StartFadeIn();

                while (!Sf.FadingInDone)
                {
                    yield return null;
                }

                // A missing key reads as 0, so the popup stays up and the scene waits until
                // GivePermission has stored 1.
                while (PlayerPrefs.GetInt("UserHasGivenPermission") == 0)
                {
                    if (!this.PermissionPopUp.activeSelf)
                    {
                        this.PermissionPopUp.SetActive(true);
                    }                    
                    yield return null;
                }
              
                this.sceneAO.allowSceneActivation = true;
            }

            yield return null;
        }
    }

    public void GivePermission()
    {
        PlayerPrefs.SetInt("UserHasGivenPermission", 1);        
    }
}
