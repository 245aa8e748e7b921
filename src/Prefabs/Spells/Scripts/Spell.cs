/*
 * Base battle spell asset that holds a spell's tuning data and its default damage behaviour. Cast
 * first resets a per-cast list of affected units. It then either damages eligible units in range
 * of a hex or scans every battlefield hex. Each hit unit is recorded, so the eligibility checks
 * never hit it twice in one cast. Subclasses override Cast and reuse CanCastOn, GetTargetNodes,
 * OnCast and CastedOn in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.BattleUnits.Modifiers.Skills;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Steamworks.NET;
using Testowe;
using Testowe.Spele;
using UnityEngine;

namespace Prefabs.Spells.Scripts
{
    [CreateAssetMenu(fileName = "Spell", menuName = "ScriptableObjects/Spells/Spell")]
    public class Spell : ScriptableObject
    {
        public int id;
        public float damage;
        public float spellPowerRatio;
        public int manaCost;
        public string spellName;
        public Sprite sprite;
        public int tilesRange;
        public GameObject effectPrefab;
        public string description;

        public bool targetRequired;
        public SpellCastTarget spellCastTarget;
        public SpellTeamTarget spellTeamTarget;
        public SpellType spellType;
        public SpellTier spellTier;
        public bool isBlocked;

        /// <summary>
        /// Instance IDs of units affected during the current cast. It stays null until OnCast runs.
        /// </summary>
        private List<int> _castedOn;
        public int duration;

        /// <summary>
        /// Total is the flat damage plus spellPowerRatio × SpellPower. For example, 30 + 2 × 5 =
        /// 40.
        /// </summary>
        public float GetDamage(SpellCaster spellCaster)
        {
            return GetBaseDamage(spellCaster) + GetExtraDamage(spellCaster);
        }

        public float GetBaseDamage(SpellCaster spellCaster)
        {
            return damage;
        }

        public float GetExtraDamage(SpellCaster spellCaster)
        {
            // A missing SpellPower stat counts as 0, leaving only the flat damage.
            var spellPower = spellCaster.Hero.statistics[StatisticsType.SpellPower]?.value ?? 0f;
            return spellPowerRatio * spellPower;
        }

        /// <summary>
        /// A null hex is valid only for target type None. Hex accepts any hex, even an empty one.
        /// Unit needs an eligible unit on it. None accepts any hex unless a target is required. Any
        /// other enum value throws.
        /// </summary>
        public bool CanCastOn(SpellCaster spellCaster, HexNode target)
        {
            if (target == null)
            {
                return spellCastTarget == SpellCastTarget.None;
            }

            switch (spellCastTarget)
            {
                case SpellCastTarget.Hex:
                    return true;
                case SpellCastTarget.Unit:
                    return CanCastOn(target.battleUnit, spellCaster);
                case SpellCastTarget.None:
                    return !targetRequired || CanCastOn(target.battleUnit, spellCaster);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rejects null units, units already hit this cast, and units with a resistance skill for
        /// this spell's id. It then applies the team rule.
        /// </summary>
        public bool CanCastOn(BattleUnit battleUnit, SpellCaster spellCaster)
        {
            if (battleUnit == null)
            {
                return false;
            }

            if (_castedOn != null && _castedOn.Any(x => x == battleUnit.gameObject.GetInstanceID()))
            {
                return false;
            }


            if (battleUnit.GetModifiers()
                .Where(x => x.IsSkill)
                .OfType<SpellResistanceSkill>()
                .Where(x => x.IsResistantTo(id))
                .Any())
            {
                return false;
            }

            // Compares the unit's player with the owner of the caster hero's world object, by
            // instance ID.
            var isPlayer = battleUnit.Player.gameObject.GetInstanceID() ==
                           spellCaster.Hero.unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID();
            switch (spellTeamTarget)
            {
                case SpellTeamTarget.Player:
                    if (isPlayer)
                    {
                        return true;
                    }

                    break;
                case SpellTeamTarget.Enemy:
                    if (!isPlayer)
                    {
                        return true;
                    }

                    break;
                case SpellTeamTarget.Both:
                    return true;
            }

            // Reached when the team rule does not match, or for a team value outside the three
            // cases.
            return false;
        }

        public virtual void Cast(SpellCaster spellCaster, HexNode hex)
        {
            // Must run before any CastedOn call, since it creates the list that call appends to.
            OnCast();
            var damage = GetDamage(spellCaster);

            if (hex != null)
            {
                foreach (var target in GetTargets(spellCaster, hex))
                {
                    // Recorded before damage, so later CanCastOn calls in this cast skip this
                    // unit.
                    CastedOn(target.gameObject);
                    DealDamage(spellCaster, target, damage);
                }

                // In the targeted path, the effect spawns once on the centre hex. It receives this
                // spell, which SpellEffectOnUnit uses for spawn spells.
                if (effectPrefab != null)
                {
                    var effect = Instantiate(effectPrefab);
                    effect.transform.position = hex.transform.position;
                    if (effect.TryGetComponent(out SpellEffectOnUnit spellEffectOnUnit))
                    {
                        spellEffectOnUnit.Init(this);
                    }
                }
            }
            else
            {
                // Untargeted path: every hex passing CanCastOn, with one effect per damaged unit.
                foreach (HexNode node in Battlefield.Instance.hexGrid.hexes.Values)
                {
                    if (CanCastOn(spellCaster, node))
                    {
                        var battleUnit = node.battleUnit;
                        if (battleUnit != null)
                        {
                            CastedOn(battleUnit.gameObject);
                            DealDamage(spellCaster, battleUnit, damage);
                            if (effectPrefab != null)
                            {
                                Instantiate(effectPrefab).transform.position = node.transform.position;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One entry per unit, so a unit standing on two hexes in range is hit once.
        /// </summary>
        public List<BattleUnit> GetTargets(SpellCaster spellCaster, HexNode hex)
        {
            var inRange = GetNodesInRange(hex);
            return inRange.Where(x => x.battleUnit != null && CanCastOn(spellCaster, x))
                .Select(x => x.battleUnit).Distinct().ToList();
        }

        /// <summary>
        /// The first hex in range of each unit, so a unit standing on two hexes is cast on once.
        /// </summary>
        public List<HexNode> GetTargetNodes(SpellCaster spellCaster, HexNode hex)
        {
            var inRange = GetNodesInRange(hex);
            return inRange.Where(x => x.battleUnit != null && CanCastOn(spellCaster, x))
                .GroupBy(x => x.battleUnit).Select(x => x.First()).ToList();
        }

        public List<HexNode> GetNodesInRange(HexNode hex)
        {
            // tilesRange is the radius passed to the grid's range query around the centre hex.
            return hex.hexGrid.GetInRange(hex.hexCoordinates, tilesRange);
        }

        protected virtual void DealDamage(SpellCaster spellCaster, BattleUnit battleUnit, float damageToDeal)
        {
            // Achievement damage is reported only for a non-null caster whose player qualifies.
            // The unit takes damage either way.
            if (spellCaster != null && spellCaster.Hero.Player.IsValidForAchievements)
            {
                SteamAchievementsManager.Instance.DealDamage(damageToDeal);
            }

            battleUnit.TakeDamage(damageToDeal);
        }

        public void OnCast()
        {
            _castedOn = new List<int>();
        }

        /// <summary>
        /// Needs OnCast to have run in this cast; otherwise the list is still null.
        /// </summary>
        public void CastedOn(GameObject gameObject)
        {
            _castedOn.Add(gameObject.GetInstanceID());
        }
    }
}
