/*
 * Checks the per-frame alpha steps of the screen fader, the camera flights and stored flag of the
 * lobby tutorial, the settings menu's stored choices and button marks, and the privacy policy
 * click. Each test reloads the park, steps frames through PlayerLoop and reads the results from
 * PlayerPrefs and the captured Debug.Lines log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void FaderStepsToCoveredAndToClear()
    {
        Park.Load();
        ScreenFader fader = Park.Find<ScreenFader>();
        // A fresh load begins with a fade out. Once it is done, both the fader image and the
        // component are disabled.
        Assert.True(PlayerLoop.RunUntil(() => fader.FadingOutDone, 6));
        Assert.False(fader.Fader.enabled || fader.enabled);

        fader.StartFadeIn();
        float alpha = fader.Fader.color.a;
        PlayerLoop.RunFrame();
        // Fading in adds 0.05 per frame. From 0 that takes 20 steps to reach 1, inside the 21
        // frames allowed.
        Assert.Equal(alpha + 0.05f, fader.Fader.color.a, 4);
        Assert.True(PlayerLoop.RunUntil(() => fader.FadingInDone, 21));
        Assert.True(fader.Fader.color.a >= 1 && fader.Fader.enabled);

        fader.StartFadeOut();
        PlayerLoop.RunFrame();
        // Fading out is faster: each frame removes about 0.2, so five frames clear the screen from
        // 1.
        Assert.Equal(1 - 0.2f, fader.Fader.color.a, 1);
        Assert.True(PlayerLoop.RunUntil(() => fader.FadingOutDone, 5));
        Assert.False(fader.Fader.enabled);

        fader.StartFadeIn();
        PlayerLoop.RunFrame(3);
        // SetAlphaZero cuts a fade in short and forces the cleared state: alpha 0, fade out done,
        // fade in off, image disabled.
        fader.SetAlphaZero();
        Assert.Equal(0, fader.Fader.color.a);
        Assert.True(fader.FadingOutDone && !fader.FadingIn && !fader.Fader.enabled);
    }

    [Fact]
    public void LobbyTutorialFliesToEachPartCountsClicksOnArrivalAndIsStored()
    {
        // With tutorials on, the lobby tutorial shows its first screen and keeps the camera script
        // off.
        Park.Load(tutorials: true);
        LobbyTutorial lobby = LobbyTutorial.Instance;
        Assert.True(lobby.TutorialParent.activeSelf && lobby.TutorialParts[0].Screen.activeSelf);
        Assert.False(CameraMovement.Instance.enabled);

        // This first call leaves the intro screen and starts the flight to part 0. The index stays
        // 0, and a click only counts once TutorialReadyForClick is set on arrival.
        lobby.NextTutorialStage();
        Assert.Equal(0, lobby.TutorialIndex);

        for (int i = 0; i < lobby.TutorialParts.Length; i++)
        {
            Assert.True(PlayerLoop.RunUntil(() => lobby.TutorialReadyForClick, 40));
            // Arrival means the camera is within 0.5 units of that part's target position.
            Assert.True(Vector3.Distance(CameraMovement.Instance.transform.position, lobby.TutorialParts[i].CameraPosition.position) < 0.5f);
            lobby.NextTutorialStage();
        }

        Assert.False(lobby.Tutorial || lobby.TutorialParent.activeSelf);
        Assert.True(CameraMovement.Instance.enabled);
        // Finishing stores this flag and logs the analytics event, so reloading scene 1 below
        // skips the tutorial and the camera stays enabled.
        Assert.Equal(1, PlayerPrefs.GetInt("LobbyTutorialFinished"));
        Assert.Contains("Analytics: Gameplay Tutorial=Tutorial finished", Debug.Lines);

        SceneManager.LoadScene(1);
        PlayerLoop.RunFrame();
        Assert.False(LobbyTutorial.Instance.Tutorial || LobbyTutorial.Instance.TutorialParent.activeSelf);
        Assert.True(CameraMovement.Instance.enabled);
    }

    [Fact]
    public void SettingsStoreTheChoiceMuteAndMarkTheChosenButtons()
    {
        Park.Load();
        UIHandler.Instance.ShowUI(UIHandler.Instance.MENU_Settings);
        SettingsMenu menu = Park.Find<SettingsMenu>();
        // On a SpriteSwap, sprite 1 marks the chosen button and sprite 0 an unchosen one. Audio
        // starts out on.
        Assert.Same(menu.Btn_AudioON.GetComponent<SpriteSwap>().sprites[1], menu.Btn_AudioON.sprite);

        menu.MuteAudio(true);
        Assert.Equal(1, PlayerPrefs.GetInt("MuteAudio"));
        Assert.True(AudioManager.Instance.Muted);
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(menu.Btn_AudioOFF.GetComponent<SpriteSwap>().sprites[1], menu.Btn_AudioOFF.sprite);
        Assert.Same(menu.Btn_AudioON.GetComponent<SpriteSwap>().sprites[0], menu.Btn_AudioON.sprite);
        Assert.True(menu.Btn_AudioOFF.GetComponent<UIScaler>().enabled && !menu.Btn_AudioON.GetComponent<UIScaler>().enabled);
        PlayerLoop.RunFrame(3);
        // Only the chosen button's UIScaler runs, so after three frames its scale has moved away
        // from one.
        Assert.NotEqual(Vector3.one, menu.Btn_AudioOFF.transform.localScale);

        menu.MuteAudio(false);
        Assert.False(AudioManager.Instance.Muted);
        Assert.Equal(1, AudioListener.volume);
        // Unmuting also puts the OFF button's scale back to exactly one.
        Assert.Equal(Vector3.one, menu.Btn_AudioOFF.transform.localScale);

        menu.SetNotifications(true);
        Assert.Equal(1, PlayerPrefs.GetInt("UseNotifications"));
        Assert.Same(menu.Btn_NotificationsYes.GetComponent<SpriteSwap>().sprites[1], menu.Btn_NotificationsYes.sprite);
        Assert.True(menu.Btn_NotificationsYes.GetComponent<UIScaler>().enabled);
    }

    [Fact]
    public void PrivacyPolicyOpensItsAddress()
    {
        Park.Load();
        // The click is passed an empty pointer event, and the address it opens is read back from
        // the log.
        Park.Named<PrivacyPolicy>("PrivacyPolicy").OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        Assert.Contains("OpenURL: https://docs.google.com/document/d/PRIVACY_POLICY_DOCUMENT_ID/edit", Debug.Lines);
    }
}
