/*
 * Forwards a rewarded video request and its callback to RewardedVideo through Instance.
 */
using UnityEngine;
using Services;

public class VideoAdHandler : MonoBehaviour
{
    public static VideoAdHandler Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowRewardVideo(System.Action OnWatched)
    {
        RewardedVideo.Show(OnWatched);
    }
}
