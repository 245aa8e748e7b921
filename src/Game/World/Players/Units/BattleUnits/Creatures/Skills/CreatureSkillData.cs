/*
 * Component that carries a skill's name, description and the battle unit event it reacts to.
 */
using Game.Battle.BattleUnits.BattleUnitEvents;
using UnityEngine;

namespace Game.World.Players.Units.BattleUnits.Creatures.Skills
{
    public class CreatureSkillData : MonoBehaviour
    {
        public string skillName { get; set; }
        public string description { get; set; }

        public BattleUnitEventType eventToUse;

        protected virtual bool HideProperty(string property)
        {
            return false;
        }
    }
}
