/*
 * Picks the cursor for one battlefield hex from the state of the unit whose turn it is. It hooks
 * OverrideTexture into the base class's overrideTexture delegate; returning null makes the base
 * fall back to cursorTexture. The checks run in order: no human-controlled current unit, a hero
 * casting a spell, an attackable enemy on the hex, a hero, then plain movement.
 */
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.HexGrids;
using Game.World.Players;
using Game.World.Players.Units.BattleUnits.Heroes;
using SI;
using UnityEngine;

namespace Game.Cursors
{

    [RequireComponent(typeof(HexNode))]
    public class BattleCursorChanger : CursorChanger
    {
        private HexNode _hexNode;
        [SerializeField] private Texture2D castSpell;
        [SerializeField] private Texture2D cantCastSpell;
        [SerializeField] private Texture2D attack;
        [SerializeField] private Texture2D cantAttack;
        [SerializeField] private Texture2D move;
        [SerializeField] private Texture2D cantMove;
        [SerializeField] private Texture2D rangeAttack;

        protected override void Start()
        {
            base.Start();
            _hexNode = GetComponent<HexNode>();
            // overrideTexture is a multicast Func, so if more than one handler were added, the
            // base would use only the last one's return value.
            overrideTexture += OverrideTexture;
        }

        private Texture2D OverrideTexture()
        {
            BattleUnit battleUnit = BattleManager.Instance.current;
            // No override for AI or neutral turns, or when BattleUnitSi.playerUnitsAreAlsoSi is
            // set.
            if (battleUnit == null || battleUnit.Player.playerData.isAi || battleUnit.Player.playerData.isNeutral
                                   || SI.BattleUnitSi.Instance.playerUnitsAreAlsoSi)
            {
                return null;
            }

            if (battleUnit is Hero {SpellCaster.IsCasting: true} heroWithSpellCaster)
            {
                return heroWithSpellCaster.SpellCaster.CastingSpell.CanCastOn(heroWithSpellCaster.SpellCaster, _hexNode) ? castSpell : cantCastSpell;
            }

            if (battleUnit.CanAttack && _hexNode.battleUnit != null && battleUnit.IsEnemyTo(_hexNode.battleUnit))
            {
                // A target counts as reachable when it can be hit from where the unit stands or
                // reached by moving. Example: an enemy outside melee and attack range but inside
                // movement range gets the attack cursor from the last branch. An enemy in attack
                // range but not melee range gets rangeAttack.
                if (battleUnit.IsTargetInAttackRange(_hexNode.battleUnit) || battleUnit.IsTargetInMovementRange(_hexNode.battleUnit))
                {
                    if (battleUnit.IsTargetInMeleeRange(_hexNode.battleUnit))
                    {
                        return attack;
                    }

                    if (battleUnit.IsTargetInAttackRange((_hexNode.battleUnit)))
                    {
                        return rangeAttack;
                    }
                    return attack;
                }

                return cantAttack;
            }
            // A hero that is not casting and has no attackable enemy on the hex keeps the default
            // cursor.
            if (battleUnit is Hero)
            {
                return null;
            }
            // The move cursor needs both a walkable hex and one the unit can reach.
            return _hexNode.isWalkable && battleUnit.CanMoveTo(_hexNode) ? move : cantMove;
        }
    }
}
