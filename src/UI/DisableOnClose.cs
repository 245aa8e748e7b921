/*
 * When this component is disabled, each listed object is shut down. An object with an IBaseView is
 * closed through that view. An object with a ToolTip is hidden and deactivated. Any other object
 * is simply deactivated.
 */
using System.Collections.Generic;
using UI.Menu;
using UI.ToolTips;
using UnityEngine;

namespace UI {
    public class DisableOnClose : MonoBehaviour {
        public List<GameObject> gameObjects;

        private void OnDisable() {
            foreach (var gameObject in gameObjects) {
                var view = gameObject.GetComponent<IBaseView>();
                var tooltip = gameObject.GetComponent<ToolTip>();
                // A view takes precedence over a tooltip on the same object, so only Close runs
                // for such an object.
                if (view != null) {
                    view.Close();
                }
                else if (tooltip != null) {
                    tooltip.Hide();
                    ToolTipManager.Instance.Hide(true);
                    tooltip.gameObject.SetActive(false);
                }
                else {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
