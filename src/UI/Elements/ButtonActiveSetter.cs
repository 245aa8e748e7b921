/*
 * Tints every Image under the button with the button's normal or disabled color whenever its
 * interactable flag changes, so the child graphics follow the button state. Start caches the
 * Button and its initial flag. FixedUpdate polls the flag each physics tick and walks the
 * hierarchy only when the flag differs from the cached value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    public class ButtonActiveSetter : MonoBehaviour
    {
        private Button _button;
        private bool _interactable;

        void Start()
        {
            _button = GetComponent<Button>();
            _interactable = _button.interactable;
        }

        private void FixedUpdate()
        {
            if (_interactable == _button.interactable) return;
            _interactable = _button.interactable;

            // Images are collected again on each change, so children added later are included.
            var images = GetChildComponents<Image>();
            var newColor = _interactable ? _button.colors.normalColor : _button.colors.disabledColor;
            foreach (var image in images)
            {
                image.color = newColor;
            }
        }

        private List<T> GetChildComponents<T>()
        {
            return GetAllChilds(transform).Select(x => x.GetComponent<T>()).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Walks the hierarchy depth-first, listing each child before its own descendants; the root
        /// transform itself is not included.
        /// </summary>
        private List<Transform> GetAllChilds(Transform _t)
        {
            List<Transform> children = new List<Transform>();
            foreach (Transform _child in _t)
            {
                children.Add(_child);
                if (_child.childCount > 0) children.AddRange(GetAllChilds(_child));
            }

            return children;
        }
    }
}
