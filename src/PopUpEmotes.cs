/*
 * Shows an emote sprite that faces the main camera for three seconds. The component stays disabled
 * when idle, so Update runs only while an emote is visible. ShowEmote also forwards the ID to the
 * multiplayer character, and ShowEmoteMultiplayer only displays it locally.
 */
using UnityEngine;

public class PopUpEmotes : MonoBehaviour
{
    public Sprite[] EmoteSprites;
    public SpriteRenderer EmoteRenderer;
    public Transform EmoteTransform;

    float Timer;

    void Start()
    {
        enabled = false;
        EmoteRenderer.sprite = null;
    }

    public void ShowEmote(int ID)
    {
        ShowEmoteNow(ID);

        if (PlayerController.Instance.MultiplayerCharacter != null)
        {
            PlayerController.Instance.MultiplayerCharacter.ShowEmote(ID);
        }
    }

    public void ShowEmoteMultiplayer(int ID)
    {
        ShowEmoteNow(ID);

    }

    void ShowEmoteNow(int ID)
    {
        // ID indexes EmoteSprites directly, so it must be within range.
        EmoteRenderer.sprite = EmoteSprites[ID];
        enabled = true;
        Timer = 0;
    }

    void Update()
    {
        // ALWAYS FACE CAMERA
        EmoteTransform.LookAt(Camera.main.transform);

        Timer += Time.deltaTime;

        if (Timer > 3)
        {
            Timer = 0;
            EmoteRenderer.sprite = null;
            enabled = false;
        }
    }
}
