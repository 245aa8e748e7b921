/*
 * Shows and hides its own GameObject on Open and Close. When closeOnEscape is set and a
 * TmpViewsManager instance exists, Open pushes the view onto that manager's view stack and Close
 * removes it again.
 */
using UnityEngine;

namespace UI.Menu {
    public class NonStaticBaseView : MonoBehaviour, IBaseView {
        [SerializeField]
        private bool closeOnEscape = true;
        public virtual void Open() {
            if (closeOnEscape && MonoBehaviourSingleton<TmpViewsManager>.Instance != null) {
                MonoBehaviourSingleton<TmpViewsManager>.Instance.ViewsStack.Push(this);
            }
            gameObject.SetActive(true);
        }

        public virtual void Close() {
            if (closeOnEscape && MonoBehaviourSingleton<TmpViewsManager>.Instance != null) {
                MonoBehaviourSingleton<TmpViewsManager>.Instance.ViewsStack.Remove(this);
            }
            gameObject.SetActive(false);
        }

        public bool CloseOnEscape => closeOnEscape;
    }
}
