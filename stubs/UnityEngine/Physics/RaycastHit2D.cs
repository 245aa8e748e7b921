// Stand-in for UnityEngine.RaycastHit2D (Unity engine): the result of a 2D ray query.
namespace UnityEngine
{
    /// <summary>An empty hit has a null collider and converts to false.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
