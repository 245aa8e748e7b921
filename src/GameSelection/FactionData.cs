/*
 * Serializable grouping of a faction's fraction value with its unit data, castle data and resource
 * inventories; LevelData lists these per faction.
 */
using Game.World.Items.Resources;
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;

namespace GameSelection
{
    [System.Serializable]
    public class FactionData
    {
        public Fraction fraction;
        public List<UnitData> units;
        public List<CastleData> castles;
        public List<ResourceInventory> resourceInventory;
    }
}
