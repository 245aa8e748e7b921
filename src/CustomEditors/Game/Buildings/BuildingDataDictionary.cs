/*
 * Two dictionaries keyed by Type: one maps to BuildingData lists and is marked Serializable, the
 * other maps to Building lists.
 */
using System;
using System.Collections.Generic;
using Game.World.Buildings;
using Utils;

namespace CustomEditors.Game.Buildings
{
    [Serializable]
    public class BuildingDataDictionary : UnitySerializedDictionary<Type, List<BuildingData>>
    {
    }

    public class BuildingDictionary : UnitySerializedDictionary<Type, List<Building>>
    {
    }
}
