/*
 * Battle spell that ends the fight as a draw and sends the caster's army home. Cast ignores the
 * clicked hex and starts a coroutine with the hero's position. That coroutine blocks battle UI and
 * damages multi-unit stacks. It slides every living creature to the hero's x coordinate and waits
 * for all moves to finish. Then it ends the battle and teleports the world unit to a chosen
 * castle, or in place, spending its movement points.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.UI;
using Game.HexGrids;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Heroes;
using MEC;
using Testowe.Spele;
using UnityEngine;

namespace Prefabs.Spells.Scripts
{
    [CreateAssetMenu(fileName = "BrexitSpell", menuName = "ScriptableObjects/Spells/BrexitSpell")]
    public class BrexitSpell : Spell
    {
        /// <summary>
        /// minDmg and maxDmg bound the random fraction of a creature's health taken as damage, both
        /// within 0 to 1.
        /// </summary>
        [Range(0, 1)] public float minDmg = 0.3f;
        [Range(0, 1)] public float maxDmg = 0.7f;

        public override void Cast(SpellCaster spellCaster, HexNode hex)
        {
            var current = spellCaster.Hero.Position;

            Timing.RunCoroutine(MoveUnits(spellCaster.Hero.unit, current));
        }

        private IEnumerator<float> MoveUnits(Unit unit, Vector3 targetPosition)
        {
            if (BattleUIBlocker.Instance != null)
            {
                BattleUIBlocker.Instance.gameObject.SetActive(true);
            }

            // The list is taken once, so the damage pass and the move pass act on the same
            // creatures.
            var battleUnits = unit.creatures.Where(x => x != null && x.IsAlive).ToList();
            foreach (var creature in battleUnits)
            {
                // Stacks of one are spared. For health 100 and a roll of 0.5, the stack takes 50
                // damage.
                if (creature.UnitsCount > 1) creature.TakeDamage(creature.health * Random.Range(minDmg, maxDmg));
            }

            var handles = new List<CoroutineHandle>();
            foreach (var creature in battleUnits)
            {
                var target = creature.transform.position;
                // Only x is replaced, so each creature moves sideways to the hero's column and
                // keeps its own y and z.
                target.x = targetPosition.x;

                var handle = Timing.RunCoroutine(creature.hexNavAgent._MoveToFinal(target));
                handles.Add(handle);
            }

            // Polls once per frame until every move coroutine has stopped, so the battle does not
            // end mid-animation.
            while (handles.Any(x => x.IsRunning))
            {
                yield return Timing.WaitForOneFrame;
            }

            if (BattleUIBlocker.Instance != null)
            {
                BattleUIBlocker.Instance.gameObject.SetActive(false);
            }

            BattleManager.Instance.EndBattleDraw();

            // Castles without an entrance unit sort first (key 0), then the nearest by 2D distance
            // to the unit.
            var castle = unit.Player.castles
                .Where(x => x != null)
                .OrderBy(x => x.EntranceUnit == null ? 0 : 1)
                .ThenBy(x => Vector2.Distance(unit.transform.position, x.transform.position)).FirstOrDefault();
            if (castle != null)
            {
                unit.turnBasedNavAgent.Teleport(castle.BaseWorldObject.Interactable.transform.position);
            }
            else
            {
                // With no castle, the teleport targets the unit's current position.
                unit.turnBasedNavAgent.Teleport(unit.transform.position);
            }

            unit.turnBasedNavAgent.WasteMovementPoints();
            unit.BaseWorldObject.Focus();
        }
    }
}
