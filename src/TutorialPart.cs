/*
 * A serializable pair of a screen object and a camera transform.
 */
using UnityEngine;

[System.Serializable]
public class TutorialPart
{
    public GameObject Screen;
    public Transform CameraPosition;
}
