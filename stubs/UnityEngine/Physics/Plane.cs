// Stand-in for UnityEngine.Plane (Unity engine): a plane through a point, with a ray test.
namespace UnityEngine
{
    /// <summary>Stored as a unit normal and the distance from the origin along it.</summary>
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        /// <summary>
        /// Gives the distance along the ray to the plane. A ray parallel to the plane gives 0 and
        /// false; a plane behind the ray gives its (negative) distance and false.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
