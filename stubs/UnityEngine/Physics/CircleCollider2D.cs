// Stand-in for UnityEngine.CircleCollider2D (Unity engine): a circle collider.
namespace UnityEngine
{
    /// <summary>A circle of `radius` around the offset centre, scaled by the larger of x and y scale.</summary>
    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float _radius = 0.5f;

        public float radius { get => _radius; set => _radius = value; }

        internal override Shape2D GetShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(WorldCenter, radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }
}
