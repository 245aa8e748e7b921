// Stand-in for UnityEngine.RaycastHit2D (Unity engine): the result of a 2D ray query.
namespace UnityEngine
{
    /// <summary>An empty hit has a null collider and converts to false.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }
}
