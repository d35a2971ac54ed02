using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The on-screen stick. A drag away from its centre sets Power (0 to 1) and the "Horizontal" and
/// "Vertical" axes; letting go sets them back to 0.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float MovementRange = 100;
    public float Power;

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 Delta = Vector2.ClampMagnitude(eventData.position - (Vector2)transform.position, MovementRange);

        Power = Delta.magnitude / MovementRange;
        CrossPlatformInputManager.SetAxis("Horizontal", Delta.x / MovementRange);
        CrossPlatformInputManager.SetAxis("Vertical", Delta.y / MovementRange);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Power = 0;
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
    }
}
