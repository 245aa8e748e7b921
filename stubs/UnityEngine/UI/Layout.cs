// Stand-in for UnityEngine.UI.LayoutGroup, LayoutUtility and CanvasScaler (Unity UI package): layout sizes and child placement as plain arithmetic.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the layout groups: padding, the active children, and the minimum/preferred/flexible
    /// sizes a subclass computes; children are placed with <see cref="SetChildAlongAxis"/>.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private RectOffset _padding = new RectOffset();
        private Vector2 _totalPreferredSize;

        public RectOffset padding
        {
            get => _padding;
            set => _padding = value;
        }

        protected RectTransform rectTransform => GetComponent<RectTransform>();

        /// <summary>The active child rect transforms, in order.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var children = new List<RectTransform>();
                Transform parent = transform;
                for (int i = 0; i < parent.childCount; i++)
                {
                    var child = parent.GetChild(i) as RectTransform;
                    if (child != null && child.gameObject.activeInHierarchy)
                    {
                        children.Add(child);
                    }
                }
                return children;
            }
        }
        public virtual float preferredWidth => _totalPreferredSize.x;
        public virtual float preferredHeight => _totalPreferredSize.y;

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        /// <summary>Stores the sizes this group wants along an axis (0 horizontal, 1 vertical).</summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            _totalPreferredSize[axis] = totalPreferred;
        }

        /// <summary>
        /// Anchors the child to the top-left corner and sets its size and offset along the axis; pos is
        /// measured from the left (axis 0) or down from the top (axis 1).
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 anchoredPosition = rect.anchoredPosition;
            anchoredPosition[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = anchoredPosition;
        }
    }

    /// <summary>
    /// Reads the layout sizes of a rect from its layout group, if it has one.
    /// </summary>
    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group == null)
            {
                return 0f;
            }
            group.CalculateLayoutInputHorizontal();
            return group.preferredWidth;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group == null)
            {
                return 0f;
            }
            group.CalculateLayoutInputHorizontal();
            group.CalculateLayoutInputVertical();
            return group.preferredHeight;
        }
    }

    /// <summary>
    /// Holds the canvas scale settings.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 _referenceResolution = new Vector2(1920, 1080);
        [SerializeField] private float _scaleFactor = 1f;

        public Vector2 referenceResolution
        {
            get => _referenceResolution;
            set => _referenceResolution = value;
        }

        public float scaleFactor
        {
            get => _scaleFactor;
            set => _scaleFactor = value;
        }
    }
}
