// Stand-in for UnityEngine.Ray (Unity engine): an origin and a unit direction.
namespace UnityEngine
{
    /// <summary>The direction is normalized on construction, as in Unity.</summary>
    public struct Ray
    {
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction { get => _direction; set => _direction = value.normalized; }

        public Vector3 GetPoint(float distance) => origin + _direction * distance;
    }
}
