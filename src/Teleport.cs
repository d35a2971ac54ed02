/*
 * Puts the player's transform at Target's world position when called.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public Transform Target;

    public void TeleportPlayer()
    {
        PlayerController.Instance.Tr.position = Target.position;
    }
}
