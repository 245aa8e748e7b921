/*
 * Shows a map resource tooltip from a ResourceData: the translated resource name and icon fill the
 * title and image. The description then goes to the base ToolTip.Show for translation, placement
 * and activation.
 */
using Game.World.Items.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips
{
    public class ResourceOnMapToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        public override ToolTipType ToolTipType => ToolTipType.ResourceOnMap;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            ResourceData resourceData = item as ResourceData;

            // Any item that is not a ResourceData returns before base.Show, so the tooltip is
            // neither filled nor activated.
            if (resourceData == null)
            {
                return;
            }

            Clear();
            title.text = resourceData.resourceName.Translate();
            image.sprite = resourceData.icon;
            base.Show(position, resourceData.description, height);
        }

        private void Clear()
        {
        }
    }
}
