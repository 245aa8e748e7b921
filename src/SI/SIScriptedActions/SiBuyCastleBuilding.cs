/*
 * Names a castle building and the level to reach; the build queue matches it against that building
 * one level below.
 */
using System;
using Doozy.Engine.Attributes;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiBuyCastleBuilding : SiTurnAction
    {
        public CastleBuildingData castleBuildingData;
        public int level;
        public override GameObject Target { get => null; }
    }
}
