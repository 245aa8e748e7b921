// Stand-in for UnityEngine.BoxCollider2D (Unity engine): an axis-aligned box collider.
namespace UnityEngine
{
    /// <summary>A box of `size` around the offset centre, scaled by the transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size { get => _size; set => _size = value; }

        internal override Shape2D GetShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Box(WorldCenter, new Vector2(Mathf.Abs(size.x * s.x) * 0.5f, Mathf.Abs(size.y * s.y) * 0.5f));
        }
    }
}
