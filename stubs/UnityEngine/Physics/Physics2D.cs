// Stand-in for UnityEngine.Physics2D (Unity engine): overlap and ray queries over the enabled 2D colliders, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries look at every enabled Collider2D on an active GameObject whose layer bit is in the
    /// mask (triggers included, as Unity's default). Once a frame (before Update) the trigger pairs
    /// are found: two overlapping colliders, at least one a trigger and at least one on a simulated
    /// Rigidbody2D, not on the same body. New pairs get OnTriggerEnter2D, vanished ones
    /// OnTriggerExit2D, sent to the MonoBehaviours of both GameObjects; a collider's pairs end as
    /// soon as it is disabled.
    /// </summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static bool _hooked;
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape2D circle = Shape2D.Circle(point, radius);
            return Query(layerMask).Where(c => c.GetShape().Overlaps(circle)).ToArray();
        }

        /// <summary>The nearest hit; a zero direction tests the origin point only.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Hits ordered by distance; a collider containing the origin is hit at distance 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Query(layerMask))
            {
                Shape2D shape = c.GetShape();
                float t = 0f;
                if (d == Vector2.zero ? shape.Contains(origin) : shape.Ray(origin, d, distance, out t))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The nearest collider whose shape, at its transform's z, the 3D ray passes through.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector3 o = ray.origin;
            Vector3 d = ray.direction;
            if (Mathf.Abs(d.z) < 1e-6f)
            {
                return hits.ToArray();
            }
            foreach (Collider2D c in Query(layerMask))
            {
                float t = (c.transform.position.z - o.z) / d.z;
                Vector3 p = o + d * t;
                if (t >= 0f && t <= distance && c.GetShape().Contains(new Vector2(p.x, p.y)))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = new Vector2(p.x, p.y), distance = t });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Enabled colliders on active GameObjects, leaving out those on a body that is not simulated.</summary>
        internal static List<Collider2D> ActiveColliders()
        {
            var result = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    Rigidbody2D body = c.attachedRigidbody;
                    if (body == null || body.simulated)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        private static IEnumerable<Collider2D> Query(int layerMask)
        {
            return ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>Called by every new collider so the trigger step runs once colliders exist.</summary>
        internal static void EnsureHooked()
        {
            if (_hooked)
            {
                return;
            }
            _hooked = true;
            EngineLoop.PhysicsStep += StepTriggers;
            EngineLoop.InputStep += MouseMessages.Step;
            EngineLoop.Resetting += () => _contacts.Clear();
            EngineLoop.Resetting += MouseMessages.Clear;
        }

        private static void StepTriggers()
        {
            List<Collider2D> all = ActiveColliders();
            // Bodies and shapes are looked up once a frame, not once a pair.
            List<Rigidbody2D> bodies = all.ConvertAll(c => c.attachedRigidbody);
            List<Shape2D> shapes = all.ConvertAll(c => c.GetShape());
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (bodies[i] == null)
                {
                    continue;
                }
                for (int j = 0; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && bodies[j] != bodies[i] && shapes[i].Overlaps(shapes[j]))
                    {
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = _contacts;
            _contacts = now;
            foreach (var pair in now.Where(p => !before.Contains(p)).ToList())
            {
                SendBoth(pair, "OnTriggerEnter2D");
            }
            foreach (var pair in before.Where(p => !now.Contains(p)).ToList())
            {
                SendBoth(pair, "OnTriggerExit2D");
            }
        }

        /// <summary>
        /// The pairs of a collider being disabled end now, with OnTriggerExit2D to both sides, as
        /// Unity's Physics2D.callbacksOnDisable (on by default) sends them, not at the next step.
        /// </summary>
        internal static void EndContacts(Collider2D collider)
        {
            foreach (var pair in _contacts.Where(p => ReferenceEquals(p.Item1, collider) || ReferenceEquals(p.Item2, collider)).ToList())
            {
                _contacts.Remove(pair);
                SendBoth(pair, "OnTriggerExit2D");
            }
        }

        /// <summary>Each collider of the pair gets the message, with the other as its argument.</summary>
        private static void SendBoth((Collider2D, Collider2D) pair, string message)
        {
            Send(pair.Item1, message, pair.Item2);
            Send(pair.Item2, message, pair.Item1);
        }

        /// <summary>Calls the named one-argument method on every live MonoBehaviour of the receiver's GameObject.</summary>
        private static void Send(Collider2D receiver, string message, Collider2D other)
        {
            if (receiver == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>())
            {
                if (behaviour != null)
                {
                    Messages.Invoke(behaviour, Messages.Find(behaviour.GetType(), message, new[] { typeof(Collider2D) }), new object[] { other });
                }
            }
        }
    }
}
