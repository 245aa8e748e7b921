// Stand-in for Unity's mouse messages (Unity engine): OnMouseEnter/Over/Exit/Down/Up/UpAsButton
// sent to the scripts of the 2D collider under Input.mousePosition, seen through Camera.main.
namespace UnityEngine
{
    /// <summary>
    /// Once a frame, before Update: finds the nearest enabled 2D collider under the mouse and sends
    /// the mouse messages to every script on its GameObject, as Unity does for the left button.
    /// </summary>
    internal static class MouseMessages
    {
        private static GameObject _hover;
        private static GameObject _pressed;

        /// <summary>Hooked on the player loop by Physics2D once colliders exist.</summary>
        internal static void Step()
        {
            Camera camera = Camera.main;
            GameObject hit = null;
            if (camera != null)
            {
                RaycastHit2D rayHit = Physics2D.GetRayIntersection(camera.ScreenPointToRay(Input.mousePosition));
                hit = rayHit.collider != null ? rayHit.collider.gameObject : null;
            }
            if (_hover != hit)
            {
                Send(_hover, "OnMouseExit");
                _hover = hit;
                Send(_hover, "OnMouseEnter");
            }
            Send(_hover, "OnMouseOver");
            if (Input.GetMouseButtonDown(0) && _hover != null)
            {
                _pressed = _hover;
                Send(_pressed, "OnMouseDown");
            }
            if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                GameObject pressed = _pressed;
                _pressed = null;
                Send(pressed, "OnMouseUp");
                if (pressed == _hover)
                {
                    Send(pressed, "OnMouseUpAsButton");
                }
            }
        }

        internal static void Clear() => _hover = _pressed = null;

        private static void Send(GameObject target, string message)
        {
            if (target == null)
            {
                return;
            }
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                if (mb != null && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message);
                }
            }
        }
    }
}
