/*
 * Registers the built scenes, loads scene 0 and steps frames until scene 1 is active, logging each
 * new loading text and tapping the permission pop-up once it appears. In the park it logs the
 * mission pop-up and both tutorial flags. It then presses the joystick, runs 100 frames, releases
 * it and logs how far the player moved and which tutorial stage shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part: loads the loading screen, runs frames, taps the permission button when its
/// pop-up shows, and in the park holds the joystick forward for a while.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        MoveToGameScene loader = Object.FindObjectOfType<MoveToGameScene>();
        UnityEngine.UI.Text loadingText = Scene.Objects.Find(g => g.name == "LoadingText").GetComponent<UnityEngine.UI.Text>();
        string shown = null;

        PlayerLoop.RunUntil(() =>
        {
            // Only non-empty text that differs from the last logged text is logged; shown starts
            // null, so the first text always logs.
            if (SceneManager.ActiveSceneIndex == 0 && loadingText.text != shown && loadingText.text.Length > 0)
            {
                shown = loadingText.text;
                Debug.Log("[host] Loading screen says " + shown);
            }
            if (loader != null && loader.PermissionPopUp.activeSelf)
            {
                Debug.Log("[host] Permission pop-up shown: tapping the button");
                loader.GivePermission();
                // Clearing loader makes the tap happen once, even if the pop-up stays active on
                // later frames.
                loader = null;
            }
            return SceneManager.ActiveSceneIndex == 1;
        });
        Debug.Log("[host] Park loaded");
        PlayerLoop.RunFrame(10);
        MissionHandler missions = MissionHandler.Instance;
        Debug.Log("[host] Mission pop-up: " + missions.MissionPopTitleText.text + " " + missions.MissionPopCoinText.text);
        Debug.Log("[host] Lobby tutorial running: " + LobbyTutorial.Instance.Tutorial + ", in-game tutorial running: " + TutorialHandler.Instance.Tutorial);

        Joystick stick = Object.FindObjectOfType<Joystick>();
        PlayerController player = PlayerController.Instance;
        Vector3 start = player.Tr.position;
        Debug.Log("[host] Holding the joystick forward");
        // The press lands 100 units above the stick's centre, equal to MovementRange 100, so
        // Joystick sets Power 1, Vertical 1 and Horizontal 0 until OnPointerUp zeroes them.
        stick.OnPointerDown(new PointerEventData { position = (Vector2)stick.transform.position + new Vector2(0, 100) });
        PlayerLoop.RunFrame(100);
        stick.OnPointerUp(new PointerEventData());
        Debug.Log("[host] The player walked from " + start + " to " + player.Tr.position + "; the in-game tutorial now shows its " + TutorialHandler.Instance.CurrentStage + " stage");
        PlayerLoop.RunFrame(10);
    }
}
