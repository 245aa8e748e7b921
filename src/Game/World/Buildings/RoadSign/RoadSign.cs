/*
 * Shows the translated per-instance description when one is set in the inspector, otherwise the
 * translated description from its building data. Whitespace-only text counts as unset, and the
 * building cannot be owned.
 */
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Buildings.RoadSign
{
    public class RoadSign : Building
    {
        [SerializeField] protected string description;
        
        protected override bool CanSetOwner => false;
        
        public override string GetDescription()
        {
            return string.IsNullOrWhiteSpace(description) ? buildingData.GetDescription().Translate(): description.Translate();
        }
    }
}
