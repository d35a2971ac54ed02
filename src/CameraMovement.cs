using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Follows the player at Offset and looks at it. A drag on the screen turns the camera around the
/// player while MouseDown is set; the player's stick clears it.
/// </summary>
public class CameraMovement : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public static CameraMovement Instance;

    public Transform Target;
    public Vector3 Offset = new Vector3(0, 3, -6);
    public float TurnSpeed = 0.2f;
    public bool MouseDown;

    float Yaw;

    void Awake()
    {
        Instance = this;
    }

    void LateUpdate()
    {
        transform.position = Target.position + Quaternion.Euler(0, Yaw, 0) * Offset;
        transform.LookAt(Target);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MouseDown = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (MouseDown)
        {
            Yaw += eventData.delta.x * TurnSpeed;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        MouseDown = false;
    }
}
