/*
 * Displays one resource cost, showing its icon and amount coloured by whether the current player
 * can afford it. When given null it shows an empty, inactive slot instead. Init stores the value
 * and sets up the visuals. TotalValue later rewrites the amount as the stored per-unit value times
 * a count.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.Items.Resources
{
    public class ResourceCostItemView : MonoBehaviour
    {
        [SerializeField]
        private Color cantAffordColor = Color.red;
        [SerializeField]
        private Color canBuyColor = Color.white;
        private ResourceValue _resourceValue;
        
        [SerializeField]
        private Sprite activeBg;
        [SerializeField]
        private Sprite inactiveBg;
        [SerializeField]
        private Image bg;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TextMeshProUGUI count;

        public void Init(ResourceValue resourceValue)
        {
            _resourceValue = resourceValue;

            // A null value hides the icon and count and shows the inactive background; TotalValue
            // then does nothing for this slot.
            if (resourceValue == null)
            {
                bg.sprite = inactiveBg;
                icon.gameObject.SetActive(false);
                count.gameObject.SetActive(false);
                
                return;
            }

            bg.sprite = activeBg;
            icon.gameObject.SetActive(true);
            count.gameObject.SetActive(true);
                    
            icon.sprite = resourceValue.resourceData.icon;
            count.text = resourceValue.value.ToString();

            // Affordability is checked once, at Init, for this single amount against the player
            // whose turn it is. The colour does not follow later changes to resources or to the
            // total shown.
            if (TurnManager.Instance.GetCurrentPlayer().ResourceInventory.CanBuy(new List<ResourceValue> { resourceValue }))
            {
                count.color = canBuyColor;
            }
            else
            {
                count.color = cantAffordColor;
            }
        }
        
        public void TotalValue(float items)
        {
            if (_resourceValue == null)
            {
                return;
            }
            
            // Example: a stored value of 20 with items 3 shows 60; the text colour stays as Init
            // set it.
            count.text = (_resourceValue.value * items).ToString();
        }
    }
}
