using UnityEngine;

public class CameraEffects : MonoBehaviour
{
    public static CameraEffects Instance;

    // The water surface; PlayerController swims only at or below it.
    public Transform TargetWaterPlane;

    void Awake()
    {
        Instance = this;
    }
}
