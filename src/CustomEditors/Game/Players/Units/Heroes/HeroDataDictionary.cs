/*
 * A UnitySerializedDictionary that maps each Fraction to its list of HeroData.
 */
using System.Collections.Generic;
using Game.World.Players;
using Game.World.Players.Units.BattleUnits.Heroes;
using Utils;

namespace CustomEditors.Game.Players.Units.Heroes
{
    public class HeroDataDictionary : UnitySerializedDictionary<Fraction, List<HeroData>>
    {
    }
}
