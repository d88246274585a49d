// Stand-in for the Unity engine: plain physics. Bodies integrate force, gravity and drag; colliders
// are boxes of the object's scale and report overlaps, with no collision response.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        private Vector3 force;

        public void AddForce(Vector3 f) => force += f;

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (force / mass + (useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * dt;
                velocity *= Mathf.Max(0, 1 - drag * dt);
                transform.position += velocity * dt;
            }
            force = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// Rotation is ignored and the boxes stay axis-aligned, while Unity's box colliders turn
        /// with their objects.
        /// </summary>
        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
            return Mathf.Abs(a.x - b.x) * 2 < Mathf.Abs(sa.x) + Mathf.Abs(sb.x)
                && Mathf.Abs(a.y - b.y) * 2 < Mathf.Abs(sa.y) + Mathf.Abs(sb.y)
                && Mathf.Abs(a.z - b.z) * 2 < Mathf.Abs(sa.z) + Mathf.Abs(sb.z);
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
