/*
 * On Awake, removes every existing child of this RectTransform. It then creates a fresh child
 * named "Drag object" and stores it in the static DragObject field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.World {
    public class DragCanvas : MonoBehaviour {
        public static GameObject DragObject;
        
        private void Awake() {
            var t = GetComponent<RectTransform>();
            for (var i = 0; i < t.childCount; i++) {
                // Destroy takes effect at the end of the frame, so childCount and the child
                // indices stay valid for the whole loop.
                Destroy(t.GetChild(i).gameObject);
            }
            DragObject = GetDragObject();
        }

        private GameObject GetDragObject() {
            var gameObject = new GameObject();
            var rectTransform = gameObject.AddComponent<RectTransform>();
            rectTransform.SetParent(GetComponent<RectTransform>());
            rectTransform.position = Vector3.zero;
            
            // With blocksRaycasts false, pointer events pass through this object and anything
            // placed under it to the UI beneath.
            gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            gameObject.name = "Drag object";

            return gameObject;
        }
       
    }
}
