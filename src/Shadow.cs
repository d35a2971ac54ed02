/*
 * Keeps a shadow under Target by casting a ray 30 units straight down each frame while the player
 * can move, placing it 0.1 above the hit point, or 1 below the target when nothing is hit. While
 * the player can't move, it stays where it was.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    public Transform Target;
    Transform Tr;
    int FrameSkip;

    Transform Parent;
    Vector3 LastPos;

	// Use this for initialization
	void Start ()
    {
        Tr = transform;
        Parent = Tr.parent;
        // Starting position keeps the shadow's own height until the first raycast.
        LastPos = new Vector3(Target.position.x, Tr.position.y, Target.position.z);
	}

    // Update is called once per frame
    void Update()
    {
        if (Target != null)
        {
            if (PlayerController.Instance.CanMove)
            {
                FrameSkip++;
                // With the threshold at 1 the check passes on every frame.
                if(FrameSkip >= 1)
                {
                    FrameSkip = 0;

                    RaycastHit hit;
                    // Does the ray intersect any objects below the target
                    if (Physics.Raycast(Target.position, -Vector3.up, out hit, 30f))
                    {
                        LastPos = new Vector3(Target.position.x, hit.point.y + 0.1f, Target.position.z);
                    }
                    else
                    {
                        LastPos = new Vector3(Target.position.x, Target.position.y-1, Target.position.z);
                    }
                }

                Tr.position = LastPos;
            }
        }
    }
}
