// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera doing screen, viewport and world conversions; it renders nothing.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Looks down +z from its transform's position (rotation is ignored). The view is
    /// 2*orthographicSize high and aspect times that wide; the screen is Screen.width by
    /// Screen.height pixels with (0,0) at the bottom left. A point's z in screen or viewport
    /// space is its distance in front of the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float? _aspect;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _nearClipPlane = 0.3f;

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
                return cameras.FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }

        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }

        /// <summary>Width over height; follows the screen unless set.</summary>
        public float aspect
        {
            get => _aspect ?? (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        /// <summary>Unity points its current camera here; nothing renders, so nothing is kept.</summary>
        public static void SetupCurrent(Camera cam)
        {
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float height = 2f * orthographicSize;
            return new Vector3(c.x + (position.x - 0.5f) * height * aspect, c.y + (position.y - 0.5f) * height, c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float height = 2f * orthographicSize;
            return new Vector3((position.x - c.x) / (height * aspect) + 0.5f, (position.y - c.y) / height + 0.5f, position.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>A ray from the near plane straight along +z.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), Vector3.forward);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
