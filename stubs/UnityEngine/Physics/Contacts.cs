// Part of the physics stand-in (not Unity API): finds overlapping collider pairs each fixed step
// and sends OnCollisionEnter/Stay/Exit and OnTriggerEnter/Stay/Exit to both sides, and to each
// side's Rigidbody GameObject when the collider sits on a child. Unity's rules: trigger messages
// need a Rigidbody on either side, collision messages a non-kinematic one; colliders of one body,
// ignored pairs and bodies joined without enableCollision get none. After the messages, an awake
// non-kinematic body whose solid collider overlaps a solid collider that has no body (the floor,
// terrain, rocks) is moved out of it along the contact normal, to a skin's depth so that the
// contact stays, and loses the part of its velocity that goes into it; a sleeping body (one at
// rest, see Rigidbody.IsSleeping) stays where it lies. Bodies are not pushed out of each other.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Contacts
    {
        /// <summary>How deep a resting body is left in what holds it, so that it keeps touching.</summary>
        private const float Skin = 0.005f;

        private sealed class Pair
        {
            public Collider A;
            public Collider B;
            public bool Trigger;
            public Vector3 Point;
        }

        private static readonly Dictionary<(int, int, bool), Pair> _current = new Dictionary<(int, int, bool), Pair>();
        private static readonly Dictionary<(int, int), Pair> _ignored = new Dictionary<(int, int), Pair>();

        private static (int, int) Key(Object a, Object b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        internal static void Ignore(Collider a, Collider b, bool ignore)
        {
            if (ignore)
                _ignored[Key(a, b)] = new Pair { A = a, B = b };
            else
                _ignored.Remove(Key(a, b));
        }

        internal static void Update()
        {
            foreach (var gone in _ignored.Where(p => p.Value.A == null || p.Value.B == null).ToArray())
                _ignored.Remove(gone.Key);
            HashSet<(int, int)> joined = new HashSet<(int, int)>();
            foreach (Joint j in Object.FindObjectsOfType<Joint>())
            {
                Rigidbody own = j.GetComponent<Rigidbody>();
                if (!j.enableCollision && own != null && j.connectedBody != null)
                    joined.Add(Key(own, j.connectedBody));
            }

            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Shape> shapes = new List<Shape>();
            List<Bounds> boxes = new List<Bounds>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Rigidbody body = c.attachedRigidbody;
                if (!c.enabled || (body != null && !body.detectCollisions))
                    continue;
                colliders.Add(c);
                bodies.Add(body);
                shapes.Add(c.WorldShape());
                boxes.Add(shapes[shapes.Count - 1].Bounds);
            }

            List<KeyValuePair<Pair, string>> messages = new List<KeyValuePair<Pair, string>>();
            HashSet<(int, int, bool)> touching = new HashSet<(int, int, bool)>();
            List<KeyValuePair<Collider, Collider>> held = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (!boxes[i].Intersects(boxes[j]))
                        continue;
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if ((ra == null && rb == null) || ReferenceEquals(ra, rb) || _ignored.ContainsKey(Key(a, b)))
                        continue;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic))
                        continue;
                    if (ra != null && rb != null && joined.Contains(Key(ra, rb)))
                        continue;
                    if (!Shape.Overlap(shapes[i], shapes[j], out Vector3 point))
                        continue;
                    (int, int) ids = Key(a, b);
                    var key = (ids.Item1, ids.Item2, trigger);
                    touching.Add(key);
                    if (!trigger && (ra == null || rb == null))
                        held.Add(ra == null ? new KeyValuePair<Collider, Collider>(b, a) : new KeyValuePair<Collider, Collider>(a, b));
                    if (!_current.TryGetValue(key, out Pair pair))
                    {
                        pair = new Pair { A = a, B = b, Trigger = trigger };
                        _current[key] = pair;
                        messages.Add(new KeyValuePair<Pair, string>(pair, "Enter"));
                    }
                    else
                    {
                        messages.Add(new KeyValuePair<Pair, string>(pair, "Stay"));
                    }
                    pair.Point = point;
                }
            foreach (var ended in _current.Where(p => !touching.Contains(p.Key)).ToArray())
            {
                _current.Remove(ended.Key);
                messages.Insert(0, new KeyValuePair<Pair, string>(ended.Value, "Exit"));
            }

            foreach (KeyValuePair<Pair, string> m in messages)
            {
                string name = (m.Key.Trigger ? "OnTrigger" : "OnCollision") + m.Value;
                Deliver(m.Key.A, m.Key.B, name, m.Key);
                Deliver(m.Key.B, m.Key.A, name, m.Key);
            }
            foreach (KeyValuePair<Collider, Collider> pair in held)
                Depenetrate(pair.Key, pair.Value);
        }

        /// <summary>Moves the collider's body out of the obstacle (which has no body) and takes
        /// from its velocity what goes into it.</summary>
        private static void Depenetrate(Collider collider, Collider obstacle)
        {
            Rigidbody body = collider == null || obstacle == null ? null : collider.attachedRigidbody;
            if (body == null || body.isKinematic || body.IsSleeping() || !collider.enabled || !obstacle.enabled)
                return;
            Shape shape = collider.WorldShape(), other = obstacle.WorldShape();
            if (!Shape.Overlap(shape, other, out Vector3 _))
                return;
            float depth = Shape.Separation(shape, other, out Vector3 normal) - Skin;
            if (depth > 0f)
                body.transform.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
                body.velocity -= normal * into;
        }

        /// <summary>Sends the message to self's GameObject and its Rigidbody's, if alive and active.</summary>
        private static void Deliver(Collider self, Collider other, string name, Pair pair)
        {
            if (self == null || !self.gameObject.activeInHierarchy)
                return;
            Rigidbody body = self.attachedRigidbody;
            object arg = other;
            if (!pair.Trigger)
            {
                Rigidbody otherBody = other.attachedRigidbody;
                Vector3 center = self.WorldShape().Center, normal = center - other.WorldShape().Closest(center);
                if (normal.sqrMagnitude < 1e-12f)
                    normal = center - other.WorldShape().Center;
                normal = normal.sqrMagnitude < 1e-12f ? Vector3.up : normal.normalized;
                Vector3 relative = (body != null ? body.velocity : Vector3.zero) - (otherBody != null ? otherBody.velocity : Vector3.zero);
                arg = new Collision(other, new[] { new ContactPoint(pair.Point, normal) }, relative);
            }
            self.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
