/*
 * Each Escape press closes the topmost view in ViewsStack, or opens the game menu when the stack
 * is empty and openMenuViewOnEsc is set.
 */
using UnityEngine;

namespace UI.Menu
{
    public class TmpViewsManager : MonoBehaviourSingleton<TmpViewsManager>
    {
        [SerializeField] private float sleepBeforeNextClose = 0.05f;
        public bool openMenuViewOnEsc = true;
        private TmpStack _viewsStack;
        private float _lastClose = 0;

        public TmpStack ViewsStack => _viewsStack ?? (_viewsStack = new TmpStack());

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Presses within sleepBeforeNextClose seconds of the last close are ignored; a
                // close at 10.00 s blocks Escape until after 10.05 s. Opening the menu does not
                // reset this timer.
                if (_lastClose + sleepBeforeNextClose < Time.time)
                {
                    // The view is popped before Close runs, so Close sees a stack without it.
                    var topObject = ViewsStack.Pop();
                    if (topObject != null)
                    {
                        topObject.Close();
                        _lastClose = Time.time;
                    }
                    else if (openMenuViewOnEsc)
                    {
                        GameMenuView.Instance.Open();
                    }
                }
            }
        }
    }
}
