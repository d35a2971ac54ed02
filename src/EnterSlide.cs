using UnityEngine;

/// <summary>
/// The trigger in front of a slide or coaster. PlayerController copies these into GameManager.
/// </summary>
public class EnterSlide : MonoBehaviour
{
    public Slide TargetSlide;
    public bool IsRacingSlide;
    public bool IsRollerCoaster;
    public float FinishDistance;
}
