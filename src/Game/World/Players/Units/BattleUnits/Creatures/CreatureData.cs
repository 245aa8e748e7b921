/*
 * Holds per-creature-type asset data: faction, tier, type, prefab, icons, cost and the
 * per-creature value used for power. It marks creatures as walking, targetable units of the
 * Creature type.
 */
using System;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Data;
using Game.World;
using Game.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Game.World.Players.Units.BattleUnits.Creatures
{
    [Serializable]
    public class CreatureIcons
    {
        /// <summary>
        /// Small image used for lists and the battle icon.
        /// </summary>
        public Sprite icon;
        /// <summary>
        /// Full image that Creature.Init puts on the creature's SpriteRenderer.
        /// </summary>
        public Sprite sprite;
    }

    public class CreatureData : BattleUnitData
    {
        public int id;
        public string creatureName;
        public Fraction fraction;
        public CreatureTier tier;
        public CreatureType type;
        public Creature prefab;
        public string description;
        public CreatureIcons icons;
        public ResourceContainer cost;
        /// <summary>
        /// Added once per creature in the stack in Creature.GetPower, before the tier multiplier is
        /// applied.
        /// </summary>
        public float unitExtraValue;
        
        public Sprite icon
        {
            get => icons.icon;
            set => icons.icon = value;
        }

        public void SetNameFromBase()
        {
            name = base.name;
        }

        public override Sprite battleIcon => icon;

        public override bool CanWalk()
        {
            return true;
        }

        public override bool IsTargetable()
        {
            return true;
        }

        public override BattleUnitType GetBattleUnitType()
        {
            return BattleUnitType.Creature;
        }
    }
}
