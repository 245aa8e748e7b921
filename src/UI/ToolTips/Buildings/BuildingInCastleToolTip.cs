/*
 * Shows a tooltip for a building inside a castle. The name and building type are translated, the
 * icon comes from the building's current level data, and the description becomes the body.
 */
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Players.Units;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Buildings
{
    public class BuildingInCastleToolTip : ToolTip
    {
        [SerializeField] private TMPro.TextMeshProUGUI title;
        [SerializeField] private TMPro.TextMeshProUGUI type;
        [SerializeField] private Image icon;
        public override ToolTipType ToolTipType => ToolTipType.BuildingInCastle;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            // Nothing is shown for non-CastleBuilding items, or when the building has no castle
            // building data.
            if (item is not CastleBuilding castleBuilding)
            {
                return;
            }

            var castleBuildingData = castleBuilding.GetCastleBuildingData();
            if (castleBuildingData == null)
            {
                return;
            }

            var castleBuildingLevelData = castleBuilding.GetLevelData();
            
            title.text = castleBuildingData.BuildingName.Translate();
            type.text = castleBuildingData.CastleBuildingType.ToString().Translate();
            icon.sprite = castleBuildingLevelData.icon;

            // Only the position and description are forwarded; the height argument is not passed
            // on.
            base.Show(position, castleBuildingData.Description);
        }
    }
}
