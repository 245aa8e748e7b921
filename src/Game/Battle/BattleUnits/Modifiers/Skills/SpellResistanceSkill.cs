/*
 * Skill that makes its holder resist the spells whose ids are listed in the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewSpellResistanceSkill", menuName = "Modifiers/Skills/SpellResistanceSkill")]
    public class SpellResistanceSkill : BattleUnitModifier
    {
        [SerializeField] private List<int> spellIds;

        public override bool IsSkill => true;

        /// <summary>
        /// Matches by exact spell id from the serialized list.
        /// </summary>
        public bool IsResistantTo(int id)
        {
            return spellIds.Contains(id);
        }
    }
}
