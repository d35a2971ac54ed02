/*
 * Shows the audio and notification settings as button pairs and writes a change back to
 * PlayerPrefs. CheckButtons reads each saved value and styles the two buttons of its pair; it runs
 * each time the menu is enabled and after each change through MuteAudio or SetNotifications.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    public Image Btn_NotificationsYes, Btn_NotificationsNo;
    public Image Btn_AudioON, Btn_AudioOFF;


	// Use this for initialization
	void OnEnable ()
    {
        // Refreshes on every enable, so changes made elsewhere show when the menu reopens.
        CheckButtons();
    }

    public void CheckButtons()
    {
        #region Audio
        // A missing key counts as audio on.
        if(PlayerPrefs.GetInt("MuteAudio", 0) == 1)
        {
            // The button matching the stored setting gets sprites[1] and an enabled UIScaler; the
            // other gets sprites[0] and a disabled UIScaler.
            Btn_AudioON.sprite = Btn_AudioON.GetComponent<SpriteSwap>().sprites[0];
            Btn_AudioOFF.sprite = Btn_AudioOFF.GetComponent<SpriteSwap>().sprites[1];
            Btn_AudioON.GetComponent<UIScaler>().enabled = false;
            Btn_AudioOFF.GetComponent<UIScaler>().enabled = true;
        }
        else
        {
            Btn_AudioON.sprite = Btn_AudioON.GetComponent<SpriteSwap>().sprites[1];
            Btn_AudioOFF.sprite = Btn_AudioOFF.GetComponent<SpriteSwap>().sprites[0];
            Btn_AudioON.GetComponent<UIScaler>().enabled = true;
            Btn_AudioOFF.GetComponent<UIScaler>().enabled = false;
        }
        #endregion




        #region Notifications
        // A missing key counts as notifications on.
        if (PlayerPrefs.GetInt("UseNotifications", 1) == 0)
        {
            Btn_NotificationsYes.sprite = Btn_NotificationsYes.GetComponent<SpriteSwap>().sprites[0];
            Btn_NotificationsNo.sprite = Btn_NotificationsNo.GetComponent<SpriteSwap>().sprites[1];
            Btn_NotificationsYes.GetComponent<UIScaler>().enabled = false;
            Btn_NotificationsNo.GetComponent<UIScaler>().enabled = true;
        }
        else
        {
            Btn_NotificationsYes.sprite = Btn_NotificationsYes.GetComponent<SpriteSwap>().sprites[1];
            Btn_NotificationsNo.sprite = Btn_NotificationsNo.GetComponent<SpriteSwap>().sprites[0];
            Btn_NotificationsYes.GetComponent<UIScaler>().enabled = true;
            Btn_NotificationsNo.GetComponent<UIScaler>().enabled = false;
        }
        #endregion
    }

    public void MuteAudio(bool SET)
    {
        if (SET)
        {
            PlayerPrefs.SetInt("MuteAudio", 1);
        }
        else
        {
            PlayerPrefs.SetInt("MuteAudio", 0);
        }

        // Passes the value just stored, so the audio state and saved setting agree.
        AudioManager.Instance.Mute(PlayerPrefs.GetInt("MuteAudio", 0) == 1 ? true : false);

        CheckButtons();
    }

    public void SetNotifications(bool SET)
    {
        if (SET)
        {
            PlayerPrefs.SetInt("UseNotifications", 1);
        }
        else
        {
            PlayerPrefs.SetInt("UseNotifications", 0);
        }

        CheckButtons();
    }
}
