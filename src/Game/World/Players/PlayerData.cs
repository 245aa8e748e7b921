/*
 * Serializable start setup for one player, read by Player.Init and the player's flags; isNeutral
 * is derived from the fraction, and the random resource and artifact are hidden from the Inspector
 * and given out in Player.Init.
 */
using Game.World.Buildings.Castles;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.World.Players
{
    [System.Serializable]
    public class PlayerData
    {
        public string name;
        public UnitData startingUnit;
        public Fraction fraction;
        public bool isAi = false;
        public bool isNeutral => fraction == Fraction.Neutral;
        public Color tintColor = Color.cyan;
        public bool isLocal = true;
        public int team;
        public CastleData startCastleData;
        public bool disabled;
        public ResourceInventory resourceInventory;
        [HideInInspector]
        public ResourceValue randomResource;
        [HideInInspector]
        public ArtifactData randomArtifact;
    }
}
