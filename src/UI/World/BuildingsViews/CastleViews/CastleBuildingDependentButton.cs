/*
 * Enables or disables a button depending on whether any of a list of castle building views can
 * currently be opened, and swaps its background and foreground sprites to match. The
 * MultiImageButton is fetched in Awake. Check runs once in Start and again on every FixedUpdate,
 * so the button follows CanOpen without any event wiring. Check acts only on a change of state: it
 * disables an enabled button when no view can open, and enables a disabled one when at least one
 * can.
 */
using System.Collections.Generic;
using System.Linq;
using Testowe;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews
{
    public class CastleBuildingDependentButton : MonoBehaviour
    {
        private MultiImageButton _multiImageButton;
        public List<CastleBuildingView> castleBuildingViews;
        public Image background;
        public Image foreground;
        public Sprite backgroundEnabled;
        public Sprite foregroundEnabled;
        public Sprite backgroundDisabled;
        public Sprite foregroundDisabled;

        private void Awake()
        {
            _multiImageButton = GetComponent<MultiImageButton>();
        }

        private void Start()
        {
            Check();
        }

        private void FixedUpdate()
        {
            Check();
        }

        private void Check()
        {
            // Without the button component, or with a missing or empty list, there is nothing to
            // decide, so the button is left as it is.
            if (_multiImageButton == null || castleBuildingViews == null || !castleBuildingViews.Any())
            {
                return;
            }

            if (_multiImageButton.enabled && !castleBuildingViews.Any(x => x.CanOpen()))
            {
                _multiImageButton.enabled = false;
                
                // Each sprite is swapped only when both the image and its matching sprite are
                // assigned; otherwise the old sprite stays.
                if (background != null && backgroundDisabled != null)
                {
                    background.sprite = backgroundDisabled;
                }
                
                if (foreground != null && foregroundDisabled != null)
                {
                    foreground.sprite = foregroundDisabled;
                }
                
                // Returning here keeps the enable branch from also running in the same call.
                return;
            }

            if (!_multiImageButton.enabled && castleBuildingViews.Any(x => x.CanOpen()))
            {
                _multiImageButton.enabled = true;
                
                if (background != null && backgroundEnabled != null)
                {
                    background.sprite = backgroundEnabled;
                }
                
                if (foreground != null && foregroundEnabled != null)
                {
                    foreground.sprite = foregroundEnabled;
                }
            }
        }
    }
}
