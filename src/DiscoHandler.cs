using UnityEngine;

public class DiscoHandler : MonoBehaviour
{
    public AudioClip[] Music;
    public AudioSource Source;

    public void PlaySong(int ID)
    {
        Source.clip = Music[ID];
        Source.Play();
    }

    /// <summary>
    /// The "Change the song!" button. The local avatar plays the next song and streams it to the
    /// other players.
    /// </summary>
    public void NextSong()
    {
        if (PlayerController.Instance.MultiplayerCharacter != null)
        {
            PlayerController.Instance.MultiplayerCharacter.SongID++;
        }
    }
}
