// Stand-in for Unity's physics (Rigidbody, BoxCollider, Collision, Physics): bodies fall under gravity, take
// impulses and turn; boxes that overlap are in contact, and a body moving down into a contact stops there.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        /// <summary>
        /// angularDrag is never read by Step here, unlike Unity, which slows angularVelocity by it.
        /// </summary>
        public float mass = 1, angularDrag;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
        /// <summary>
        /// Divides torque by mass, unlike Unity, where a torque changes angular velocity through
        /// the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque / mass;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(Pair(collider1, collider2));
            else ignored.Remove(Pair(collider1, collider2));
        }

        static (Collider, Collider) Pair(Collider a, Collider b) => a.id < b.id ? (a, b) : (b, a);

        static bool Overlap(BoxCollider a, Vector3 at, BoxCollider b)
        {
            Vector3 d = at - b.transform.position, s = (a.size + b.size) * 0.5f;
            return Mathf.Abs(d.x) < s.x && Mathf.Abs(d.y) < s.y && Mathf.Abs(d.z) < s.z;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            var boxes = Runtime.Active<BoxCollider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in Runtime.Active<Rigidbody>())
            {
                var box = body.GetComponent<BoxCollider>();
                var t = body.transform;
                body.velocity += new Vector3(0, -9.81f, 0) * dt;
                var to = t.position + body.velocity * dt;
                var hits = box == null ? new List<BoxCollider>()
                    : boxes.Where(o => o != box && !ignored.Contains(Pair(box, o)) && Overlap(box, to, o)).ToList();
                if (body.velocity.y < 0 && hits.Count > 0)
                {
                    // A body moving down into any box stops dead with both velocities zeroed,
                    // unlike Unity, which pushes bodies apart with bounce and friction.
                    body.velocity = body.angularVelocity = Vector3.zero;
                }
                else
                {
                    t.position = to;
                    t.eulerAngles += body.angularVelocity * (dt * Mathf.Rad2Deg);
                }
                foreach (var h in hits) now.Add(Pair(box, h));
            }
            foreach (var p in now.Except(contacts).ToList()) Send(p, "OnCollisionEnter");
            foreach (var p in contacts.Except(now).ToList()) Send(p, "OnCollisionExit");
            contacts = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                if (self.gameObject)
                    foreach (var b in self.GetComponents<MonoBehaviour>())
                        Runtime.Call(b, message, new Collision { gameObject = other.gameObject });
        }

        internal static void Reset()
        {
            ignored.Clear();
            contacts.Clear();
        }
    }
}
