/*
 * A UnitySerializedDictionary that maps each Fraction to its list of UnitData.
 */
using System.Collections.Generic;
using Game.World.Players;
using Game.World.Players.Units;
using Utils;

namespace CustomEditors.Game.Players.Units
{
    public class UnitDataDictionary : UnitySerializedDictionary<Fraction, List<UnitData>>
    {
    }
}
