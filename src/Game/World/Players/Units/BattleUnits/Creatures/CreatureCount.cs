/*
 * Serializable pairing of creature data and a stack size, defaulting to one creature.
 */
using System;
using UnityEngine;

namespace Game.World.Players.Units.BattleUnits.Creatures
{
    [Serializable]
    public class CreatureCount
    {
        public Sprite Icon => creatureData?.icon;

        public string Name => creatureData?.name;

        public CreatureData creatureData;
        public int count = 1;
    }
}
