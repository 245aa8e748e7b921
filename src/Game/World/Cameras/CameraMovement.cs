/*
 * Pans an orthographic camera over a 2D map from WASD keys and screen-edge mouse hovering, keeps
 * the view inside a box collider's bounds, and can snap to or track a target. Update sums the
 * keyboard and mouse directions, normalizes the sum and hands it to Move, which clamps the result
 * through CheckPosition. Any manual pan drops the follow target. Focus and Follow set _hideInFog,
 * which pauses tracking while the target is hidden in fog.
 */
using UnityEngine;
using FoW;

namespace Game.World.Cameras
{
    public class CameraMovement : MonoBehaviour
    {
        private Camera _cameraToMove;
        public float movementSpeed = 10f;
        [SerializeField]
        private BoxCollider2D movementCollider;
        public Transform followTarget;
        public float screenEdgeBorder = 25f;
        /// <summary>
        /// Fog component of the last Focus or Follow target; null means the target counts as
        /// visible.
        /// </summary>
        private HideInFog _hideInFog;
        // Start is called before the first frame update
        void Start()
        {
            _cameraToMove = GetComponent<Camera>();
            if(movementCollider == null)
            {
                movementCollider = Utils.ObjectFinder.FindObjectInScene("CameraCollider").GetComponent<BoxCollider2D>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            Vector2 keyboardDir = KeyboardMoveDirection();
            Vector2 mouseDir = MouseMoveDirection();

            Vector2 directionToMove = keyboardDir + mouseDir;
            // Normalizing keeps diagonal speed equal to straight speed: W plus D gives about
            // (0.71, 0.71). Move runs even for a zero direction, so the position is re-clamped
            // every frame.
            Move(directionToMove.normalized);

            if (directionToMove.normalized != Vector2.zero && followTarget != null)
                followTarget = null;

            if(followTarget != null)
            {
                // Tracking pauses while the target is fogged but is not cancelled, so it resumes
                // once the target becomes visible.
                if (_hideInFog == null || _hideInFog.IsVisible())
                {
                    Focus(followTarget);
                }
            }
        }

        /// <summary>
        /// Snaps x and y onto the target, keeps the camera's z, and returns true only if the camera
        /// moved. It returns false when the target is fogged or already within Mathf.Epsilon in x
        /// and y. Focusing a different object cancels tracking.
        /// </summary>
        public bool Focus (Transform targetTransform)
        {
            _hideInFog = targetTransform.gameObject.GetComponent<HideInFog>();
            if(followTarget != null && followTarget.gameObject.GetInstanceID() != targetTransform.gameObject.GetInstanceID())
                followTarget = null;

            if (_hideInFog != null && !_hideInFog.IsVisible())
                return false;
            if (Vector2.Distance(transform.position, targetTransform.position) <= Mathf.Epsilon)
                return false;
            float z = transform.position.z;
            Vector3 position = targetTransform.position;
            transform.position = new Vector3(position.x, position.y, z);
            return true;
            
        }

        public void Follow(Transform targetTransform)
        {
            followTarget = targetTransform;
            _hideInFog = targetTransform.gameObject.GetComponent<HideInFog>();
        }

        Vector2 KeyboardMoveDirection ()
        {
            Vector2 keyboardVec = new Vector2();
            if(Input.GetKey(KeyCode.W))
            {
                keyboardVec.y ++;
            }
            if (Input.GetKey(KeyCode.S))
            {
                keyboardVec.y --;
            }
            if (Input.GetKey(KeyCode.A))
            {
                keyboardVec.x --;
            }
            if (Input.GetKey(KeyCode.D))
            {
                keyboardVec.x ++;
            }

            return keyboardVec;
        }

        /// <summary>
        /// Returns -1, 0 or 1 per axis from the screen strip that holds the cursor: the strip at x
        /// = 0 gives -1 and the right one +1. With border 25 on a 1920-wide screen, cursor x 1900
        /// lies in [1895, 1920) and yields +1.
        /// </summary>
        Vector2 MouseMoveDirection()
        {
            Vector2 mouseVec = new Vector2();
            Rect rightEdge = new Rect(0, 0, screenEdgeBorder, Screen.height);
            Rect leftEdge = new Rect(Screen.width - screenEdgeBorder, 0, screenEdgeBorder, Screen.height);
            Rect upEdge = new Rect(0, Screen.height - screenEdgeBorder, Screen.width, screenEdgeBorder);
            Rect downEdge = new Rect(0, 0, Screen.width, screenEdgeBorder);

            Vector3 mousePos = Input.mousePosition;

            mouseVec.x += leftEdge.Contains(mousePos) ? 1 : (rightEdge.Contains(mousePos) ? -1 : 0);
            mouseVec.y += upEdge.Contains(mousePos) ? 1 : (downEdge.Contains(mousePos) ? -1 : 0);

            return mouseVec;
        }

        public void Move(Vector2 direction)
        {
            Vector3 position = transform.position;

            float newX = position.x + (direction.x * movementSpeed * Time.deltaTime);
            float newY = position.y + (direction.y * movementSpeed * Time.deltaTime);

            position = new Vector3(newX, newY, position.z);
            transform.position = CheckPosition(position);
        }

        /// <summary>
        /// orthographicSize is half the view height and aspect times it is half the width, so the
        /// centre is kept that far inside each side. Example: size 5 and aspect 1.6 give a
        /// half-width of 8, so bounds x from 0 to 40 limit x to [8, 32].
        /// </summary>
        Vector3 CheckPosition(Vector3 position)
        {
            Bounds bound = movementCollider.bounds;
            float cameraHeight = _cameraToMove.orthographicSize;
            float cameraWidht = _cameraToMove.aspect * cameraHeight;
            float currentMinX = bound.min.x + cameraWidht;
            float currentMaxX = bound.max.x - cameraWidht;
            float currentMinY = bound.min.y + cameraHeight;
            float currentMaxY = bound.max.y - cameraHeight;

            position.x = Mathf.Clamp(position.x, currentMinX, currentMaxX);
            position.y = Mathf.Clamp(position.y, currentMinY, currentMaxY);

            return position;
        }
    }
}
