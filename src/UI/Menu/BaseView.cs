/*
 * Base for menu views that are also singletons. Open shows the view's game object unless one of
 * the blocking objects is active. Views that close on escape are pushed onto the TmpViewsManager
 * stack when opened and removed from it when closed, but only if that manager exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI.Menu
{
    public class BaseView<T> : MonoBehaviourSingleton<T>, IBaseView where T : MonoBehaviour
    {
        /// <summary>
        /// If any of this objects are open dont open this view
        /// </summary>
        public List<GameObject> dontOpenOnEnabledObjects = new List<GameObject>();
        /// <summary>
        /// Should view close on escape
        /// </summary>
        public bool closeOnEscape = true;

        public bool CloseOnEscape => closeOnEscape;

        public virtual void Open()
        {
            // Opening stops here with no side effect: the view is neither shown nor pushed onto
            // the stack.
            if (dontOpenOnEnabledObjects!=null && dontOpenOnEnabledObjects.Any(x => x.activeSelf))
            {
                return;
            }

            // Only views with closeOnEscape set are tracked. Close checks the same flag, so it
            // removes what Open pushed as long as the flag is not changed in between.
            if (closeOnEscape && MonoBehaviourSingleton<TmpViewsManager>.Instance != null)
            {
                MonoBehaviourSingleton<TmpViewsManager>.Instance.ViewsStack.Push(this);
            }
            this.gameObject.SetActive(true);

        }
        public virtual void Close()
        {
            if (closeOnEscape && MonoBehaviourSingleton<TmpViewsManager>.Instance != null)
            {
                MonoBehaviourSingleton<TmpViewsManager>.Instance.ViewsStack.Remove(this);
            }
            this.gameObject.SetActive(false);
        }

        public virtual void Update()
        {
        }
    }
}
