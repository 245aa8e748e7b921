/*
 * Skill that spreads an attack to more enemies. When the holder attacks, every living enemy that
 * stands next to both the attacker and the original target takes its own separately calculated
 * hit. It skips AfterAttack events, events where a unit or hex is missing, and sources that do not
 * carry a ClawSkill among their modifiers.
 */
using System.Linq;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers.Skills
{
    [CreateAssetMenu(fileName = "NewClawSkill", menuName = "Modifiers/Skills/ClawSkill")]
    public class ClawSkill : BattleUnitModifier
    {
        public override bool IsSkill => true;

        public override void OnAttackEvent(BattleUnitEvents.AttackEvent attackEvent)
        {
            // Only AfterAttack is excluded, so any other event type passed here can trigger the
            // extra hits.
            if (attackEvent.BattleUnitEventType == BattleUnitEvents.BattleUnitEventType.AfterAttack)
                return;
            if (attackEvent.Source == null || attackEvent.Source.HexNode == null)
                return;
            if (attackEvent.Target == null || attackEvent.Target.HexNode == null)
                return;
            // The cast to ClawSkill yields null for other modifiers, and Unity's object-to-bool
            // conversion turns null into false.
            var canTrigger = attackEvent.Source.GetModifiers().Any(x => x as ClawSkill);
            if (!canTrigger)
                return;
            // This query is lazy and runs again for each Any call below, so it always reflects the
            // current occupants.
            var neighbours = attackEvent.Source.HexNode.GetNeighbours().Where(x =>
                x != null && x.battleUnit != null && x.battleUnit.IsAlive);
            // A hex is chosen if it borders the target and also matches, by hexCoordinates, a hex
            // bordering the source. Example: with the source at A and the target at B next to it,
            // a living enemy at C, which touches both A and B, is hit.
            var battleUnitsToAttack = attackEvent.Target.HexNode.GetNeighbours().Where(x =>
                    x != null && x.battleUnit != null && x.battleUnit.IsAlive && x.battleUnit.IsEnemyTo(attackEvent.Source))
                .Where(x => neighbours.Any(z => z.hexCoordinates == x.hexCoordinates)).Select(x => x.battleUnit);

            foreach (var battleUnit in battleUnitsToAttack)
            {
                // Each extra victim gets its own attack result from the damage calculation, not a
                // copy of the original hit.
                var attack = Calculations.DealDamageCalculation.GetAttackResult(attackEvent.Source, battleUnit);
                battleUnit.TakeDamage(attack);
            }

            base.OnAttackEvent(attackEvent);
        }
    }
}
