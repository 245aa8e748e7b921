/*
 * Shows one resource cost with its icon and scales the displayed amount by a count. A base cost of
 * 250 with a count of 3 shows 750.
 */
using Game.World.Items.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public class UnitCostView : MonoBehaviour
    {
        public Image image;
        public TextMeshProUGUI text;

        public float baseCost;

        public void Init(ResourceValue resourceValue)
        {
            image.sprite = resourceValue.resourceData.icon;
            // Stored so UpdateValue always multiplies the original cost, not the last total shown.
            baseCost = resourceValue.value;
            text.text = baseCost.ToString();
        }

        public void UpdateValue(float count)
        {
            text.text = (baseCost * count).ToString();
        }
    }
}
