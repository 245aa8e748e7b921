/*
 * Shows a map tooltip for any building that has building data: translated name, category and owner
 * name, the icon, and the data's tooltip description as the body. An optional extra-info row (an
 * image plus text) is first hidden. SetExtraInfo shows it again when the building cannot be used
 * right now. That happens for a castle that already built this turn, or for a single-entrance
 * building whose ValidUnit rejects the current player's active unit.
 */
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.SingleEntranceBuildings;
using Game.World.GameManagers;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Buildings
{
    public class BuildingOnMapToolTip : ToolTip
    {
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private TMPro.TextMeshProUGUI type;
        [SerializeField] private TMPro.TextMeshProUGUI owner;
        [SerializeField] protected Image extraInfoImage;
        [SerializeField] protected TMPro.TextMeshProUGUI extraInfoText;
        [SerializeField] private Image icon;
        public override ToolTipType ToolTipType => ToolTipType.BuildingOnMap;


        public override void Show(Vector3 position, object item, float height = 0)
        {
            // Items that are not buildings, and buildings without data, leave the tooltip
            // unchanged.
            if (item is not Building building || building.buildingData == null)
            {
                return;
            }

            title.text = building.buildingName.Translate();
            type.text = building.buildingData.categoryName.Translate();
            owner.text = building.owner.playerData.name.Translate();
            icon.sprite = building.buildingData.icon;
            // The extra-info row is optional in the prefab. When either reference is unassigned,
            // the row is left alone entirely.
            if (extraInfoText != null && extraInfoImage != null)
            {
                // Hidden first so that a message from a building shown earlier does not linger.
                // SetExtraInfo turns the row back on only when a message applies.
                extraInfoImage.gameObject.SetActive(false);
                extraInfoText.gameObject.SetActive(false);
                SetExtraInfo(building);
            }

            string text = building.buildingData.tooltipDescription;
            base.Show(position, text);
        }

        private void SetExtraInfo(Building building)
        {
            if (building is Castle castle)
            {
                if (!castle.CanBuildBuilding())
                {
                    // Only a recorded last build produces a message. A castle that cannot build
                    // but has no recorded build keeps the row hidden.
                    var castleBuilding = castle.lastBuildingBuild;
                    if (castleBuilding != null)
                    {
                        extraInfoImage.gameObject.SetActive(true);
                        extraInfoText.gameObject.SetActive(true);
                        extraInfoText.text =
                            "Building has already been built this turn. Wait until the next turn. " +
                            castleBuilding.GetCastleBuildingData().BuildingName;
                        extraInfoImage.sprite = castleBuilding.GetLevelData().icon;
                    }
                }
            }

            if (building is SingleEntranceBuilding singleEntranceBuilding)
            {
                // The message and icon belong to the current player's active unit, not to the
                // building's owner.
                var unit = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer().ActiveUnit;
                if (unit != null && !singleEntranceBuilding.ValidUnit(unit))
                {
                    extraInfoImage.gameObject.SetActive(true);
                    extraInfoText.gameObject.SetActive(true);
                    extraInfoText.text = unit.unitData.unitName.Translate() + " has already visited this building.";
                    extraInfoImage.sprite = unit.unitData.icon;
                }
            }
        }
    }
}
