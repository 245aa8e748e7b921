/*
 * Performs the same shutdown as DisableOnClose, but it runs when this component becomes enabled,
 * so activating this object closes every listed object.
 */
using System.Collections.Generic;
using UI.Menu;
using UI.ToolTips;
using UnityEngine;

namespace UI {
    public class DisableOnEnable : MonoBehaviour {
        public List<GameObject> gameObjects;

        private void OnEnable() {
            foreach (var gameObject in gameObjects) {
                var view = gameObject.GetComponent<IBaseView>();
                var tooltip = gameObject.GetComponent<ToolTip>();
                if (view != null) {
                    view.Close();
                }
                else if (tooltip != null) {
                    tooltip.Hide();
                    // The shared tooltip is also hidden through the manager, passing true, before
                    // the tooltip's own object is deactivated.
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
