/*
 * Empty ScriptableObject base from which creature skill assets derive.
 */
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.BattleUnitEvents;
using UnityEngine;

namespace Game.World.Players.Units.BattleUnits.Creatures.Skills
{
    public abstract class CreatureSkill : ScriptableObject
    {
    }
}
