/*
 * Plays the game's sounds through a singleton set in Awake. One-shot effects all go through
 * Source, so several can overlap, while emote songs use their own source, whose clip is swapped
 * and restarted. Start applies the stored mute flag, and Mute works on AudioListener.volume,
 * silencing every source at once.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public bool Muted;

    public AudioSource Source;
    public AudioSource Audio_EmoteMusic;

    public AudioClip Audio_Coin;
    public AudioClip Audio_Click;
    public AudioClip Audio_GetDiamonds;
    public AudioClip Audio_GroundImpact;

    public AudioClip[] Audio_Jump;
    public AudioClip[] Audio_WaterSplash;
    public AudioClip[] Audio_EmoteSongs;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // A missing key counts as audio on, as in SettingsMenu.
        Mute(PlayerPrefs.GetInt("MuteAudio", 0) == 1);
    }

    public void Mute(bool SET)
    {
        Muted = SET;
        AudioListener.volume = SET ? 0 : 1;
    }

    public void PlayCoinSound(int Count)
    {
        for (int i = 0; i < Count; i++)
        {
            playSingleShot(Audio_Coin);
        }
    }

    public void PlayClick()
    {
        playSingleShot(Audio_Click);
    }

    public void PlayRandomSingleShot(AudioClip[] Clips)
    {
        // Random.Range on ints excludes the top value, so a two-clip array yields index 0 or 1.
        playSingleShot(Clips[Random.Range(0, Clips.Length)]);
    }

    public void playSingleShot(AudioClip Clip)
    {
        Source.PlayOneShot(Clip);
    }

    public void PlayRandomEmoteSong()
    {
        Audio_EmoteMusic.clip = Audio_EmoteSongs[Random.Range(0, Audio_EmoteSongs.Length)];
        Audio_EmoteMusic.Play();
    }
}
