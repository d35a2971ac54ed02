using UnityEngine;

/// <summary>
/// Pulses its object's scale while enabled, and sets it back to 1 when disabled.
/// </summary>
public class UIScaler : MonoBehaviour
{
    public float Amount = 0.05f;
    public float Speed = 5f;

    float Timer;

    void Update()
    {
        Timer += Time.deltaTime;
        transform.localScale = Vector3.one * (1 + Mathf.Sin(Timer * Speed) * Amount);
    }

    void OnDisable()
    {
        Timer = 0;
        transform.localScale = Vector3.one;
    }
}
