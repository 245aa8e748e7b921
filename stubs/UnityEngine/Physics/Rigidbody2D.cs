// Stand-in for UnityEngine.Rigidbody2D (Unity engine): a holder of body settings; bodies are not simulated, but they make trigger messages fire.
namespace UnityEngine
{
    /// <summary>
    /// Nothing moves by itself (no gravity, no velocity integration); MovePosition sets the
    /// transform at once. A simulated body lets its colliders' trigger pairs send messages.
    /// </summary>
    public class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D _bodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private RigidbodyConstraints2D _constraints;
        [SerializeField] private bool _simulated = true;

        public RigidbodyType2D bodyType { get => _bodyType; set => _bodyType = value; }

        public RigidbodyConstraints2D constraints { get => _constraints; set => _constraints = value; }

        public bool simulated { get => _simulated; set => _simulated = value; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        /// <summary>Fills results with colliders overlapping any collider of this body; returns the count.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            var all = Physics2D.ActiveColliders();
            foreach (Collider2D own in all)
            {
                if (own.attachedRigidbody != this)
                {
                    continue;
                }
                foreach (Collider2D other in all)
                {
                    if (count < results.Length && other.attachedRigidbody != this && contactFilter.Accepts(other)
                        && System.Array.IndexOf(results, other, 0, count) < 0 && own.GetShape().Overlaps(other.GetShape()))
                    {
                        results[count++] = other;
                    }
                }
            }
            return count;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1
    }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4
    }
}
