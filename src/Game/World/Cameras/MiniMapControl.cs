/*
 * Drives a minimap UI element: clicking or dragging on it recentres the world camera on the
 * matching map point, and each LateUpdate stretches cameraImage over the region the world camera
 * currently shows. Zoom steps are clamped to [minZoom, maxZoom] and pushed to the minimap camera's
 * orthographicSize only when canEditZoom is set. Both cameras are fetched lazily from WorldManager
 * and cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.World.GameManagers;

namespace Game.World.Cameras
{
    public class MiniMapControl : MonoBehaviour, IPointerClickHandler, IDragHandler
    {
        [SerializeField]
        private int zoom = 30;

        [SerializeField]
        private int minZoom = 10;

        [SerializeField]
        private int maxZoom = 40;

        public bool canEditZoom = false;

        Camera _worldCamera;
        Camera _minimapCamera;
        public Canvas canvas;
        RectTransform _rectTransform;
        public Image cameraImage;

        Vector3 _topLeftPosition;
        Vector3 _bottomRightPosition;

        public Camera WorldCamera
        {
            get
            {
                if(_worldCamera == null)
                {
                    _worldCamera = WorldManager.Instance.WorldCamera;
                }
                return _worldCamera;
            }
        }
        public Camera MinimapCamera
        {
            get
            {
                if (_minimapCamera == null)
                {
                    _minimapCamera = WorldManager.Instance.miniMapCamera;
                }
                return _minimapCamera;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            SetZoom();
        }

        public void ZoomIn ()
        {
            zoom --;
            zoom = Mathf.Max(minZoom, zoom);
            SetZoom();
        }

        public void ZoomOut ()
        {
            zoom ++;
            zoom = Mathf.Min(maxZoom, zoom);
            SetZoom();
        }
        /// <summary>
        /// ZoomIn and ZoomOut still change the zoom value while editing is off; the value is simply
        /// not applied to the camera.
        /// </summary>
        private void SetZoom()
        {
            if (!canEditZoom)
                return;
            MinimapCamera.orthographicSize = zoom; //Permet d'assigner la valeur de zoom dans la camera
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SetCameraPosition(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            SetCameraPosition(eventData);
        }

        void SetCameraPosition(PointerEventData eventData)
        {
            Vector2 localCursor;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position, canvas.worldCamera, out localCursor);
            var mapReactSizeDelta = _rectTransform.rect; // Gere la parti visible de la map
            // Dividing by the rect size turns the pivot-relative point into a fraction, which is
            // then used as a viewport coordinate. This matches viewport 0 to 1 when the pivot sits
            // at the rect's bottom-left corner.
            localCursor.x /= mapReactSizeDelta.width;
            localCursor.y /= mapReactSizeDelta.height;

            var ray = MinimapCamera.ViewportPointToRay(localCursor);
            var plane = new Plane(Vector3.up, Vector3.zero);
            // If the ray is parallel to this plane, Raycast returns false with distance 0, so
            // GetPoint gives the ray origin. Either way x and y are kept and z is replaced below.
            plane.Raycast(ray, out float distance);
            Vector3 wantedPos = ray.GetPoint(distance);
            wantedPos.z = WorldCamera.transform.position.z;

            WorldCamera.transform.position = wantedPos;
        }
        // Apply rect on UI mini map
        private void LateUpdate() //late update execute aprés l'upadte
        {
            // Maps the world camera's viewport corners (0,0) and (1,1) into minimap viewport
            // space. These fractions become the image's anchors, so it covers exactly the visible
            // area. Running in LateUpdate picks up camera moves made during Update.
            _topLeftPosition = MinimapCamera.WorldToViewportPoint(WorldCamera.ViewportToWorldPoint(new Vector3(0, 0, WorldCamera.nearClipPlane)));
            _bottomRightPosition = MinimapCamera.WorldToViewportPoint(WorldCamera.ViewportToWorldPoint(new Vector3(1, 1, WorldCamera.nearClipPlane)));

            _topLeftPosition.z = 0;
            _bottomRightPosition.z = 0;

            cameraImage.rectTransform.anchorMin = new Vector2(_topLeftPosition.x, _topLeftPosition.y);
            cameraImage.rectTransform.anchorMax = new Vector2(_bottomRightPosition.x, _bottomRightPosition.y);
        }
    }
}
