/*
 * A UnitySerializedDictionary that maps each Fraction to its list of CreatureData.
 */
using System.Collections.Generic;
using Game.World.Players;
using Game.World.Players.Units.BattleUnits.Creatures;
using Utils;

namespace CustomEditors.Game.Players.Units.Creatures
{
    public class CreatureDataDictionary : UnitySerializedDictionary<Fraction, List<CreatureData>>
    {
    }
}
