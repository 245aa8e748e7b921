/*
 * Button that tints every child Graphic, not only its own target graphic, with the colour of its
 * current selection state. State changes fade using the colour block's fade duration, or instantly
 * when asked. Enabling and disabling snap all children straight to the normal or disabled colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Testowe
{
    public class MultiImageButton : Button
    {
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // States outside the colour block fall back to white.
            Color color = state switch
            {
                SelectionState.Disabled => colors.disabledColor,
                SelectionState.Highlighted => colors.highlightedColor,
                SelectionState.Normal => colors.normalColor,
                SelectionState.Pressed => colors.pressedColor,
                SelectionState.Selected => colors.selectedColor,
                _ => Color.white
            };

            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                // Zero duration when instant. Both true flags make the fade ignore time scale and
                // include alpha.
                graphic.CrossFadeColor(color, instant ? 0f : colors.fadeDuration, true, true);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                // Runs after the base disable and snaps to the disabled colour, with no fade.
                graphic.CrossFadeColor(colors.disabledColor, 0f, true, true);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                // Snaps back to the normal colour, with no fade, on each enable.
                graphic.CrossFadeColor(colors.normalColor, 0f, true, true);
            }
        }

        public void EmulateClick()
        {
        }
    }
}
