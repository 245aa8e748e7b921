// Stand-in for UnityEngine.Canvas, CanvasGroup, RenderMode and RectOffset (Unity engine, UI module): settings holders.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The root of a UI hierarchy: render mode, camera and sorting.
    /// </summary>
    public class Canvas : Behaviour
    {
        [SerializeField] private Camera _worldCamera;
        public Camera worldCamera { get => _worldCamera; set => _worldCamera = value; }
    }

    /// <summary>
    /// Alpha and interaction switches for a UI subtree; <c>interactable</c> is honoured by
    /// <see cref="UI.Selectable.IsInteractable"/>.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;
        [SerializeField] private bool _ignoreParentGroups;

        public bool interactable { get => _interactable; set => _interactable = value; }
        public bool blocksRaycasts { get => _blocksRaycasts; set => _blocksRaycasts = value; }
        public bool ignoreParentGroups { get => _ignoreParentGroups; set => _ignoreParentGroups = value; }
    }

    /// <summary>
    /// Padding on the four sides of a rect.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        [SerializeField] private int _left;
        [SerializeField] private int _right;
        [SerializeField] private int _top;
        [SerializeField] private int _bottom;

        public int left { get => _left; set => _left = value; }
        public int right { get => _right; set => _right = value; }
        public int top { get => _top; set => _top = value; }
        public int bottom { get => _bottom; set => _bottom = value; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
