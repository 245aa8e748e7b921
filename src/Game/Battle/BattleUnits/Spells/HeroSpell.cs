/*
 * Base component for a hero's spells. Cast checks that the chosen hex is a valid target under the
 * spell's data. If it is, Cast records the hex and hands it, with the start position, to the
 * subclass's CastOn. TargetNodes gives the hexes within the spell's range around a target.
 * CanCastOn decides validity from the cast target kind and, for unit spells, from whether the unit
 * is on the hero's side.
 */
using Game.World.Players.Units.BattleUnits.Heroes;
using UnityEngine;
using Game.HexGrids;
using Game.Battle.BattleUnits.Modifiers;

namespace Game.Battle.BattleUnits.Spells
{
    public abstract class HeroSpell : MonoBehaviour
    {
        #region fields

        public Hero hero;
        /// <summary>
        /// Holds the hex of the last successful cast; it is left unchanged when a cast is refused.
        /// </summary>
        public HexNode spellTarget;
        public SpellData spellData;
        #endregion

        #region abstarct methods
        protected abstract void CastOn(Vector3 from, HexNode target);
        #endregion
        #region methods
        public void Cast(Vector3 from, HexNode target)
        {
            if (!CanCastOn(target))
                return;
            spellTarget = target;
            CastOn(from, target);
        }
        /// <summary>
        /// Range is measured around the target hex, not the caster, using spellRange from the data.
        /// </summary>
        public System.Collections.Generic.List<HexNode> TargetNodes(HexNode target)
        {
            return target.hexGrid.GetInRange(target.hexCoordinates, spellData.spellRange);
        }
        public bool CanCastOn(HexNode target)
        {

            // A missing target is only accepted for spells that need no target.
            if (target == null)
            {
                return spellData.spellCastTarget == SpellCastTarget.None;
            }

            switch (spellData.spellCastTarget)
            {
                case SpellCastTarget.Hex:
                    // Any hex is accepted, whether it is empty or occupied.
                    return true;
                case SpellCastTarget.Unit:
                    // Friend or foe is decided by comparing the instance ids of the target unit's
                    // player and the hero's owner; a target hex without a battleUnit is refused.
                    if (target.battleUnit == null)
                    {
                        return false;
                    }
                    bool friend =target.battleUnit.Player.gameObject.GetInstanceID()==hero.unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID();
                    switch (spellData.spellTeamTarget)
                    {
                        case SpellTeamTarget.Friend:
                            if (friend)
                            {
                                return true;
                            }
                            break;
                        case SpellTeamTarget.Enemy:
                            if (!friend)
                            {
                                return true;
                            }
                            break;
                        default:
                            // A team target other than Friend or Enemy makes the check throw
                            // rather than return false.
                            throw new System.ArgumentOutOfRangeException();
                    }
                    break;
                case SpellCastTarget.None:
                    // A spell without a target refuses every actual hex.
                    return false;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // Reached only for unit spells whose target is on the wrong side.
            return false;
        }

        #endregion
    }
}
