/*
 * Names a creature type and how many of it to buy; it targets no object.
 */
using System;
using Doozy.Engine.Attributes;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiBuyCreature : SiTurnAction
    {
        public CreatureData creatureData;
        public int amount;
        
        public override GameObject Target { get => null; }
    }
}
