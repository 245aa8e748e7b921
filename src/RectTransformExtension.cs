/*
 * Computes a usable size for a RectTransform, falling back from its rect to the layout system's
 * preferred sizes, then to an attached LayoutGroup's preferred sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExtension
{
    public static Vector2 GetProperSize(this RectTransform rectTransform)
    {
        var height = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
        // Only zero in both axes counts as unsized; if just one axis is zero, the rect values are
        // kept.
        if (height.x == 0f && height.y == 0f)
        {
            height.x = LayoutUtility.GetPreferredWidth(rectTransform);
            height.y = LayoutUtility.GetPreferredHeight(rectTransform);
        }

        if (height.x == 0f && height.y == 0f)
        {
            LayoutGroup component = rectTransform.GetComponent<LayoutGroup>();
            if (component != null)
            {
                height.x = component.preferredWidth;
                height.y = component.preferredHeight;
            }
        }

        return height;
    }
}
