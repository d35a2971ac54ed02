/*
 * Holds the game's menus, ride prompts and info text as scene objects reached through the static
 * Instance, and shows or hides each by setting its active state. Instance is set in Awake, so
 * callers need this object awake first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHandler : MonoBehaviour
{
    public static UIHandler Instance;

    public GameObject MENU_Settings;
    public GameObject MENU_SelectMission;
    public GameObject MENU_UnlockNewEnvironment;
    public GameObject POPUP_RcSpecialOffer;

    public GameObject UI_EnterSlide;
    public GameObject UI_EnterCoaster;
    public GameObject UI_EnterBoat;
    public GameObject UI_NextDiscoSong;

    public Text InfoText;

    void Awake()
    {
        Instance = this;
    }

    public void ShowUI(GameObject UI)
    {
        UI.SetActive(true);
    }

    public void HideUI(GameObject UI)
    {
        UI.SetActive(false);
    }

    /// <summary>
    /// Only the three MENU_ objects are hidden; POPUP_RcSpecialOffer and the UI_ prompts stay as
    /// they are.
    /// </summary>
    public void HideAllMenus()
    {
        HideUI(MENU_Settings);
        HideUI(MENU_SelectMission);
        HideUI(MENU_UnlockNewEnvironment);
    }

    public void ShowMenuSelectMission()
    {
        HideAllMenus();
        ShowUI(MENU_SelectMission);
    }

    public void ShowInfoText(string Info)
    {
        InfoText.text = Info;
    }
}
