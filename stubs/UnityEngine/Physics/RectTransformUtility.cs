// Stand-in for UnityEngine.RectTransformUtility (Unity engine): screen point to rect-local conversion.
namespace UnityEngine
{
    /// <summary>
    /// With no camera (an overlay canvas) screen pixels are world units; with a camera the point
    /// goes through the camera first. Then it is taken into the rect's local space.
    /// </summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null
                ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z)
                : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
