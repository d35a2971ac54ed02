using UnityEngine;

/// <summary>
/// The two looks of a button: sprites[0] unchosen, sprites[1] chosen.
/// </summary>
public class SpriteSwap : MonoBehaviour
{
    public Sprite[] sprites;
}
