/*
 * Base tooltip behaviour. Show(object) casts the item to a string, Show(string) translates it into
 * the content text, and Show(position) places the panel and activates it last. Placement either
 * converts a screen position into anchored canvas units plus offset, or sets the world position
 * clamped by TargetPosition. Both paths then clamp the anchored position with FixUiElement, which
 * needs canvasRectTransform. Subclasses override Show(object) to fill their own fields before
 * calling the string overload.
 */
using UnityEngine;
using TMPro;
using Utils.Extensions;

namespace UI.ToolTips
{
    public class ToolTip : MonoBehaviour
    {
        public RectTransform canvasRectTransform;
        public bool useAnchoredPosition;
        public Vector3 offset;
        [SerializeField] protected TextMeshProUGUI contentText;
        public int layerIndex;
        public virtual ToolTipType ToolTipType => ToolTipType.Default;

        public virtual void Show(Vector3 position, object item, float height = 0)
        {
            Show(position, item as string, height);
        }

        public virtual void Show(Vector3 position, string content, float height = 0)
        {
            if (contentText != null)
            {
                contentText.text = content.Translate();
            }

            Show(position, height);
        }

        public virtual void Show(Vector3 position, float height = 0)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            Vector2 size = rectTransform.GetProperSize();

            if (useAnchoredPosition)
            {
                Vector2 targetPosition = new Vector2(position.x, position.y);
                // Dividing by the canvas x scale turns screen pixels into canvas units, so (800,
                // 400) at scale 2 becomes (400, 200) before the offset is added.
                targetPosition /= canvasRectTransform.localScale.x;
                targetPosition += new Vector2(offset.x, offset.y);
                rectTransform.anchoredPosition = targetPosition;
                FixUiElement(rectTransform);
            }
            else
            {
                // Each half-extent gets a 5-unit margin, and height is added to the vertical
                // half-extent, which keeps the centre further from the top and bottom edges.
                transform.position = TargetPosition(position, new Vector2((size.x + 10) / 2,
                    (size.y + 10) / 2 + height));
                FixUiElement(rectTransform);
            }

            gameObject.SetActive(true);
        }

        public void FixUiElement(RectTransform rectTransform)
        {
            if (canvasRectTransform == null)
            {
                Debug.LogError("ToolTip canvasRectTransform is null");
                return;
            }

            // mask is the spare room inside the canvas. For example, canvas width 1920, tooltip
            // width 320 and pivot 0.5 limit x to the range -800 to 800.
            Vector2 mask = canvasRectTransform.sizeDelta - rectTransform.sizeDelta;
            Vector2 pivot = rectTransform.pivot;
            Vector2 pos = rectTransform.anchoredPosition;
            pos.x = Mathf.Clamp(pos.x, -mask.x * pivot.x, mask.x * (1 - pivot.x));
            pos.y = Mathf.Clamp(pos.y, -mask.y * pivot.y, mask.y * (1 - pivot.y));
            rectTransform.anchoredPosition = pos;
        }

        public Vector2 TargetPosition(Vector2 targetPos, Vector2 size)
        {
            if (canvasRectTransform == null)
            {
                Debug.LogError("ToolTip canvasRectTransform is null");
                return targetPos;
            }

            // Clamps each axis so the half-extent fits inside the canvas rect: with size.x 60, an
            // x of 30 becomes 60.
            if (targetPos.x - size.x <= 0)
            {
                targetPos.x = size.x;
            }
            else if (targetPos.x + size.x >= canvasRectTransform.rect.width)
            {
                targetPos.x = canvasRectTransform.rect.width - size.x;
            }

            if (targetPos.y - size.y <= 0)
            {
                targetPos.y = size.y;
            }
            else if (targetPos.y + size.y >= canvasRectTransform.rect.height)
            {
                targetPos.y = canvasRectTransform.rect.height - size.y;
            }

            return targetPos;
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
