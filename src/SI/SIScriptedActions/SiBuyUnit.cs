/*
 * Names the unit data of a unit to buy; it targets no object.
 */
using System;
using Doozy.Engine.Attributes;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiBuyUnit : SiTurnAction
    {
        public UnitData unitData;
        
        public override GameObject Target { get => null; }
    }
}
