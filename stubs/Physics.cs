// Stand-in for the Unity engine's physics: colliders, Rigidbody (keeps its state; no simulation)
// and Physics.Raycast against enabled, non-trigger box colliders. Trigger and collision messages
// are sent by the host with SendMessage, as the physics engine would.
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => transform.position = p;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                default: velocity += force / mass * Time.deltaTime; break;
            }
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
    }

    public static class Physics
    {
        /// <summary>
        /// Tests each enabled, non-trigger box collider of an active object in its own space, so a
        /// turned box gives its slope's normal. A box that holds the ray's start is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            Vector3 dir = direction.normalized;
            foreach (GameObject go in Scene.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.components.OfType<BoxCollider>())
                {
                    if (!box.enabled || box.isTrigger) continue;
                    Transform t = box.transform;
                    Vector3 localOrigin = t.InverseTransformPoint(origin);
                    Vector3 localDir = t.InverseTransformPoint(origin + dir) - localOrigin;
                    Ray local = new Ray { origin = localOrigin, direction = localDir };
                    if (new Bounds(box.center, box.size).IntersectRay(local, out float d, out Vector3 n) && d <= best)
                    {
                        best = d;
                        found = true;
                        hitInfo = new RaycastHit { distance = d, point = origin + dir * d, normal = t.TransformDirection(n).normalized, collider = box };
                    }
                }
            }
            return found;
        }
    }
}
