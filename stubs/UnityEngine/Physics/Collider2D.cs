// Stand-in for UnityEngine.Collider2D (Unity engine): a 2D shape in the XY plane that Physics2D queries and trigger messages use.
namespace UnityEngine
{
    /// <summary>
    /// Base 2D collider. Shapes ignore rotation; sizes follow the transform's scale.
    /// A bare Collider2D (as added by [RequireComponent(typeof(Collider2D))]) acts as a unit box.
    /// </summary>
    public class Collider2D : Behaviour
    {
        [SerializeField] private bool _isTrigger;

        public Collider2D()
        {
            Physics2D.EnsureHooked();
        }

        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        /// <summary>Disabled, deactivated or destroyed: its trigger contacts end at once.</summary>
        private void OnDisable()
        {
            Physics2D.EndContacts(this);
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>World bounds of the shape; z is the transform's, with no depth.</summary>
        public Bounds bounds
        {
            get
            {
                Shape2D s = GetShape();
                Vector3 ext = s.Extents;
                return new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), new Vector3(ext.x * 2f, ext.y * 2f, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return GetShape().Contains(point);
        }

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
        }

        internal virtual Shape2D GetShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Box(WorldCenter, new Vector2(Mathf.Abs(s.x) * 0.5f, Mathf.Abs(s.y) * 0.5f));
        }
    }

    /// <summary>An axis-aligned box or a circle in world space, with the tests Physics2D needs.</summary>
    internal struct Shape2D
    {
        public bool isCircle;
        public Vector2 center;
        public Vector2 half;
        public float radius;

        public static Shape2D Box(Vector2 center, Vector2 half) => new Shape2D { center = center, half = half };

        public static Shape2D Circle(Vector2 center, float radius) => new Shape2D { isCircle = true, center = center, radius = radius };

        public Vector2 Extents => isCircle ? new Vector2(radius, radius) : half;

        public bool Contains(Vector2 p)
        {
            if (isCircle)
            {
                return (p - center).sqrMagnitude <= radius * radius;
            }
            return Mathf.Abs(p.x - center.x) <= half.x && Mathf.Abs(p.y - center.y) <= half.y;
        }

        /// <summary>Closest point of this shape's box to p (for circle tests against a box).</summary>
        private Vector2 ClampToBox(Vector2 p)
        {
            return new Vector2(Mathf.Clamp(p.x, center.x - half.x, center.x + half.x), Mathf.Clamp(p.y, center.y - half.y, center.y + half.y));
        }

        public bool Overlaps(Shape2D o)
        {
            if (isCircle && o.isCircle)
            {
                float r = radius + o.radius;
                return (o.center - center).sqrMagnitude <= r * r;
            }
            if (!isCircle && !o.isCircle)
            {
                return Mathf.Abs(o.center.x - center.x) <= half.x + o.half.x && Mathf.Abs(o.center.y - center.y) <= half.y + o.half.y;
            }
            Shape2D box = isCircle ? o : this;
            Shape2D circle = isCircle ? this : o;
            return (box.ClampToBox(circle.center) - circle.center).sqrMagnitude <= circle.radius * circle.radius;
        }

        /// <summary>Distance along the unit direction d from o to the shape within max; 0 when o is inside.</summary>
        public bool Ray(Vector2 o, Vector2 d, float max, out float t)
        {
            t = 0f;
            if (Contains(o))
            {
                return true;
            }
            if (isCircle)
            {
                Vector2 m = o - center;
                float b = Vector2.Dot(m, d);
                float c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (b > 0f || disc < 0f)
                {
                    return false;
                }
                t = -b - Mathf.Sqrt(disc);
                return t <= max;
            }
            float tMin = 0f;
            float tMax = max;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y;
                float da = axis == 0 ? d.x : d.y;
                float lo = (axis == 0 ? center.x - half.x : center.y - half.y);
                float hi = (axis == 0 ? center.x + half.x : center.y + half.y);
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa) / da;
                float t2 = (hi - oa) / da;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            t = tMin;
            return true;
        }
    }
}
