/*
 * Displays one resource amount as an icon and text, with a background that switches between an
 * active and a selected sprite, and raises a click event carrying itself. Init and
 * RefreshView(ResourceValue) store the value. FixedUpdate then re-reads the stored value's icon
 * and amount every tick, so the text follows changes to that object. RefreshView(float) writes
 * only the text, so any stored value overwrites it on the next FixedUpdate.
 */
using System.Globalization;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.World.Items.Resources
{
    /// <summary>
    /// UnityEvent subclass so listeners receive the clicked ResourceView.
    /// </summary>
    public class ResourceViewClickEvent : UnityEngine.Events.UnityEvent<ResourceView> {}
    
    public class ResourceView : MonoBehaviour, IPointerClickHandler
    {
        public ResourceViewClickEvent resourceViewClickEvent = new ResourceViewClickEvent();
        
        [SerializeField]
        private Image image;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Sprite activeBg;
        [SerializeField]
        private Sprite selectedBg;
        [SerializeField]
        private TextMeshProUGUI text;

        /// <summary>
        /// Changed only by Select and Deselect; UpdateBackground reads it to choose the sprite.
        /// </summary>
        private bool _isSelected;

        private bool _isTradeRate;
        private ResourceValue _resourceValue;
        public void Init(ResourceValue resourceValue)
        {
            _resourceValue = resourceValue;
            image.sprite = resourceValue.resourceData.icon;
            // Numbers are formatted with the current culture, so decimal separators follow the
            // player's locale.
            text.text = resourceValue.value.ToString(CultureInfo.CurrentCulture);
            
            UpdateBackground();
        }
        
        public void RefreshView(float value)
        {
            UpdateBackground();
            text.text = value.ToString(CultureInfo.CurrentCulture);
        }

        public void RefreshView(ResourceValue resourceValue)
        {
            UpdateBackground();
            
            _resourceValue = resourceValue;
            image.sprite = resourceValue.resourceData.icon;
            text.text = resourceValue.value.ToString(CultureInfo.CurrentCulture);
        }

        private void UpdateBackground()
        {
            // Without a background image, selection has no visible effect.
            if (background == null)
            {
                return;
            }

            if (_isSelected)
            {
                background.sprite = selectedBg;
                return;
            }
            
            background.sprite = activeBg;
        }

        public void Select()
        {
            _isSelected = true;
            UpdateBackground();
        }

        public void Deselect()
        {
            _isSelected = false;
            UpdateBackground();
        }

        private void FixedUpdate()
        {
            // Until Init or RefreshView(ResourceValue) has stored a value, nothing is refreshed.
            if (_resourceValue == null)
            {
                return;
            }
            
            image.sprite = _resourceValue.resourceData.icon;
            text.text = _resourceValue.value.ToString(CultureInfo.CurrentCulture);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The field is public, so the null-conditional call avoids a failure if it has been
            // set to null.
            resourceViewClickEvent?.Invoke(this);
        }

        public ResourceValue GetResourceValue()
        {
            return _resourceValue;
        }
    }
}
