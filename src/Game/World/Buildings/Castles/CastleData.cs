/*
 * Castle asset: a name pool drawn from in Castle.Start, building data turned into CastleBuilding
 * instances, an audio clip and a build queue.
 */
using System.Collections.Generic;
using Game.World.Buildings.Castles.CastleBuildings;
using SI.SIScriptedActions;
using UnityEngine;

namespace Game.World.Buildings.Castles
{
    public class CastleData : BuildingData
    {
        public List<string> castleNames;
        public List<CastleBuildingData> buildings;
        public AudioClip audioClip;

        public SiBuyCastleBuildingQueue siBuyCastleBuildingQueue;
    }
}
