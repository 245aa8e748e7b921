/*
 * Live view of one requirement. RequirementMeet and Icon read the referenced building on every
 * access, so they change as it levels, and both need CastleBuilding set.
 */
using Utils.Extensions;

namespace Game.World.Buildings.Castles.CastleBuildings
{
    public class CastleBuildingRequirementProgress : IRequirement
    {
        public CastleBuilding CastleBuilding { get; set; }

        public bool RequirementMeet => CastleBuilding.GetLevel() >= RequiredLevel; 
        public UnityEngine.Sprite Icon => CastleBuilding.GetLevelData().icon;

        public string Title => CastleBuilding.GetCastleBuildingData().BuildingName.Translate() + $" ({RequiredLevel})";
        public int RequiredLevel { get; set; }

        public CastleBuildingType CastleBuildingType { get; set; }
    }
}
