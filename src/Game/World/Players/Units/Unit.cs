using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.Simulator;
using Game.World.GameManagers;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.Inventories.Artifacts;
using Game.World.Players.Units.PathFinders;
using Game.World.Players.Units.UnitSkills;
using MEC;
using SI;
using UI.TauntMessages;
using UnityEngine;

namespace Game.World.Players.Units
{
    /// <summary>
    /// An army on the world map: an optional hero and seven creature stacks (entries may be null),
    /// with its skill tree, artifacts and modifiers. It lives on the same object as its
    /// BaseWorldObject (owner), TurnBasedNavAgent (walking), PathIndicator and, for the computer,
    /// HeroUnitSI. The army counts as alive while it is not dead and has a living stack.
    /// </summary>
    public class Unit : MonoBehaviour
    {
        private static readonly int AnimatorIsMoving = Animator.StringToHash("IsMoving");
        private static readonly int AnimatorHorizontal = Animator.StringToHash("Horizontal");
        private static readonly int AnimatorVertical = Animator.StringToHash("Vertical");

        public UnitData unitData;
        public Hero hero;
        public Creature[] creatures = new Creature[7];
        public UnitSkillContainer skillTree;
        public Inventory inventory = new Inventory();
        public Equipment equipment = new Equipment();
        public List<BattleUnitModifier> battleUnitModifiers = new List<BattleUnitModifier>();
        public float movementPoints;
        [NonSerialized] public bool inBattle;
        public bool isBaseDefendingUnit;

        private bool _dead;
        private BaseWorldObject _baseWorldObject;
        private TurnBasedNavAgent _turnBasedNavAgent;
        private PathIndicator _pathIndicator;
        private Animator _animator;
        private AudioSource _audioSource;

        public event Action<ResourceValue> OnPickupResource;
        public event Action<Unit> OnDeath;
        public event Action<Unit> OnEndBattle;
        public event Action<Unit> OnUnitsChanged;
        public event Action<Unit, bool> OnUnitActiveStateChange;

        /// <summary>
        /// The BaseWorldObject's id, so saves and loads keep it.
        /// </summary>
        public Guid Id => BaseWorldObject.Id;

        public bool isAlive => !_dead && creatures.Any(x => x != null && x.IsAlive);

        public Player Player => BaseWorldObject.GetOwner();

        public BaseWorldObject BaseWorldObject
        {
            get
            {
                if (_baseWorldObject == null) _baseWorldObject = GetComponent<BaseWorldObject>();
                return _baseWorldObject;
            }
        }

        public TurnBasedNavAgent turnBasedNavAgent
        {
            get
            {
                if (_turnBasedNavAgent == null) _turnBasedNavAgent = GetComponent<TurnBasedNavAgent>();
                return _turnBasedNavAgent;
            }
        }

        public PathIndicator PathIndicator
        {
            get
            {
                if (_pathIndicator == null) _pathIndicator = GetComponent<PathIndicator>();
                return _pathIndicator;
            }
        }

        public HeroUnitSI HeroUnitSi => GetComponent<HeroUnitSI>();

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _audioSource = GetComponent<AudioSource>();
            // Equipment must know its unit before any item is set, or bonuses are never applied.
            equipment.Init(this);
            if (turnBasedNavAgent != null)
            {
                turnBasedNavAgent.OnMoveStart += AnimationStartMove;
                turnBasedNavAgent.OnMoveDirectionChanged += AnimationChangeDirection;
            }

            // Subscribed here rather than in Start, so hidden garrisons get their new days too.
            if (TurnManager.Instance != null) TurnManager.Instance.OnDayEnd += TurnManagerOnDayEnd;
        }

        private void OnDestroy()
        {
            if (TurnManager.Instance != null) TurnManager.Instance.OnDayEnd -= TurnManagerOnDayEnd;
        }

        /// <summary>
        /// Nothing else refreshes movement points or calls Hero.RegenerateMana each day, so a new
        /// day does both.
        /// </summary>
        private void TurnManagerOnDayEnd()
        {
            if (turnBasedNavAgent != null) turnBasedNavAgent.RefreshMovementPoints();
            if (hero != null) hero.RegenerateMana();
        }

        #region Setup

        public void Init(UnitData data)
        {
            Init(data, data.hero, data.creatures);
        }

        /// <summary>
        /// Replaces any hero and stacks with new ones built from the data, copies the skill tree so
        /// the asset is never changed, sets movement points and hands out the starting artifacts
        /// (equipped where the unit has a hero and an empty slot takes them, otherwise into the
        /// inventory).
        /// </summary>
        public void Init(UnitData data, HeroData heroData, IEnumerable<CreatureCount> creatureCounts)
        {
            unitData = data;
            movementPoints = data.movementPoints;

            if (hero != null) DestroyImmediate(hero.gameObject);
            hero = null;
            foreach (var creature in creatures.Where(x => x != null)) DestroyImmediate(creature.gameObject);
            creatures = new Creature[7];

            if (heroData != null && heroData.prefab != null)
            {
                hero = Instantiate(heroData.prefab);
                hero.Init(heroData);
                hero.gameObject.SetActive(false);
                hero.transform.parent = transform;
                hero.unit = this;
            }

            var slot = 0;
            foreach (var creatureCount in (creatureCounts ?? Enumerable.Empty<CreatureCount>()).Take(creatures.Length))
            {
                if (creatureCount != null && creatureCount.creatureData != null)
                    SetCreature(slot, Creature.Create(creatureCount.creatureData, creatureCount.count));
                slot++;
            }

            skillTree = CopySkillTree(data.skillTree);
            skillTree.Init(this);

            equipment.Init(this);
            foreach (var artifact in data.startingArtifacts.Where(x => x.item != null).Select(x => x.item))
            {
                if (hero == null || !equipment.AddItemToEmptySlot(artifact)) inventory.Add(artifact);
            }

            if (turnBasedNavAgent != null) turnBasedNavAgent.RefreshMovementPoints();
            UnitsChanged();
        }

        private UnitSkillContainer CopySkillTree(UnitSkillContainer source)
        {
            return new UnitSkillContainer
            {
                unit = this,
                skillPoints = source?.skillPoints ?? 0,
                unitSkillTrees = (source?.unitSkillTrees ?? new List<UnitSkillTree>()).Select(tree => new UnitSkillTree
                {
                    icon = tree.icon,
                    borderColor = tree.borderColor,
                    title = tree.title,
                    unitSkillBranches = tree.unitSkillBranches
                        .Select(branch => new UnitSkillBranch { unitSkills = branch.unitSkills.ToList() }).ToList()
                }).ToList()
            };
        }

        #endregion

        #region Army

        /// <summary>
        /// Without newSlot the creatures join a living stack of the same kind; otherwise, or when
        /// there is none, they take the first empty or dead slot. False when there is no room.
        /// </summary>
        public bool AddCreature(CreatureData creatureData, int count, bool newSlot)
        {
            var stack = newSlot ? null : creatures.FirstOrDefault(x => x != null && x.IsAlive && x.creatureData.name == creatureData.name);
            if (stack != null)
            {
                stack.count += count;
            }
            else
            {
                var slot = TakeFreeSlot();
                if (slot < 0) return false;
                SetCreature(slot, Creature.Create(creatureData, count));
            }

            UnitsChanged();
            return true;
        }

        /// <summary>
        /// Takes the living stacks of source while it keeps more than minimum of them. With stack
        /// set a stack merges into one of the same kind here; otherwise it needs a free slot.
        /// </summary>
        public void MoveCreaturesFrom(Unit source, bool stack, int minimum = 0)
        {
            if (source == null || source == this) return;

            for (var i = 0; i < source.creatures.Length; i++)
            {
                var creature = source.creatures[i];
                if (creature == null || !creature.IsAlive) continue;
                if (source.LivingStacks <= minimum) break;

                var sameKind = stack ? creatures.FirstOrDefault(x => x != null && x.IsAlive && x.CanStack(creature)) : null;
                if (sameKind != null)
                {
                    source.creatures[i] = null;
                    sameKind.Stack(creature);
                    continue;
                }

                var slot = TakeFreeSlot();
                if (slot < 0) continue;
                source.creatures[i] = null;
                SetCreature(slot, creature);
            }

            UnitsChanged();
            source.UnitsChanged();
        }

        /// <summary>
        /// Exchanges the whole armies, slot for slot.
        /// </summary>
        public void SwapUnitsWith(Unit other)
        {
            for (var i = 0; i < Mathf.Min(creatures.Length, other.creatures.Length); i++)
            {
                var creature = creatures[i];
                SetCreature(i, other.creatures[i]);
                other.SetCreature(i, creature);
            }

            UnitsChanged();
            other.UnitsChanged();
        }

        /// <summary>
        /// Hands up to count living stacks, from the back, over to other's free slots while this
        /// unit keeps more than minimum living stacks (Building: "one creature stack is moved back
        /// across", "hands back all but one of its living stacks").
        /// </summary>
        public void SwapUnitsWith(Unit other, int count, int minimum)
        {
            for (var i = creatures.Length - 1; i >= 0 && count > 0; i--)
            {
                var creature = creatures[i];
                if (creature == null || !creature.IsAlive) continue;
                if (LivingStacks <= minimum) break;

                var slot = other.TakeFreeSlot();
                if (slot < 0) break;
                creatures[i] = null;
                other.SetCreature(slot, creature);
                count--;
            }

            UnitsChanged();
            other.UnitsChanged();
        }

        public void UnitsChanged()
        {
            OnUnitsChanged?.Invoke(this);
        }

        public float GetPower()
        {
            return (hero != null ? hero.GetPower() : 0f) + creatures.Where(x => x != null && x.IsAlive).Sum(x => x.GetPower());
        }

        public void AddBattleUnitModifier(BattleUnitModifier battleUnitModifier)
        {
            battleUnitModifiers.Add(battleUnitModifier);
        }

        public void AddBattleUnitModifier(IEnumerable<BattleUnitModifier> modifiers)
        {
            battleUnitModifiers.AddRange(modifiers);
        }

        public void RemoveBattleUnitModifier(BattleUnitModifier battleUnitModifier)
        {
            battleUnitModifiers.Remove(battleUnitModifier);
        }

        public void RemoveBattleUnitModifier(IEnumerable<BattleUnitModifier> modifiers)
        {
            foreach (var modifier in modifiers.ToList()) battleUnitModifiers.Remove(modifier);
        }

        private int LivingStacks => creatures.Count(x => x != null && x.IsAlive);

        /// <summary>
        /// The first empty or dead slot, with a dead stack in it destroyed; -1 when all are taken.
        /// </summary>
        private int TakeFreeSlot()
        {
            var slot = Array.FindIndex(creatures, x => x == null || !x.IsAlive);
            if (slot >= 0 && creatures[slot] != null)
            {
                Destroy(creatures[slot].gameObject);
                creatures[slot] = null;
            }

            return slot;
        }

        /// <summary>
        /// A placed stack is reparented to this unit so its ownership follows the slot.
        /// </summary>
        private void SetCreature(int slot, Creature creature)
        {
            creatures[slot] = creature;
            if (creature == null) return;
            creature.unit = this;
            creature.transform.parent = transform;
        }

        #endregion

        #region Turn and map

        /// <summary>
        /// Makes this the owner's active unit. For a human player the previous unit is
        /// deselected, this unit's path is shown and the camera centres on it.
        /// </summary>
        public void Select()
        {
            var player = Player;
            if (player == null) return;
            var previous = player.ActiveUnit;
            player.ActiveUnit = this;
            if (player.playerData.isAi) return;

            if (previous != null && previous != this) previous.Deselect();
            if (PathIndicator != null) PathIndicator.enabled = true;
            BaseWorldObject.Focus();
        }

        /// <summary>
        /// Hides the path; the PathIndicator shows it again when re-enabled.
        /// </summary>
        public void Deselect()
        {
            if (PathIndicator != null) PathIndicator.enabled = false;
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
            OnUnitActiveStateChange?.Invoke(this, active);
        }

        /// <summary>
        /// Plans a path through the nav agent, shows it and then calls back, so the callback can
        /// read the new path end.
        /// </summary>
        public void SetTarget(Vector3 target, Action<Unit> onTargetSet)
        {
            Timing.RunCoroutine(_SetTarget(target, onTargetSet).CancelWith(gameObject));
        }

        private IEnumerator<float> _SetTarget(Vector3 target, Action<Unit> onTargetSet)
        {
            var turnPath = new TurnPath();
            yield return Timing.WaitUntilDone(turnBasedNavAgent.GetPathTo(target, turnPath));
            if (PathIndicator != null) PathIndicator.SetPath(turnPath);
            onTargetSet?.Invoke(this);
        }

        public void TurnBasedNavAgentOnMoveEnd()
        {
            if (_animator != null) _animator.SetBool(AnimatorIsMoving, false);
            if (_audioSource != null)
            {
                _audioSource.clip = null;
                _audioSource.loop = false;
                _audioSource.Stop();
            }
        }

        /// <summary>
        /// True stops the walk: the tile is guarded by a living enemy. A human player then gets
        /// the taunt exchange that starts the battle; the computer fights through SiStartBattle.
        /// </summary>
        public bool OnGuardedTileEnter(GameObject guardObject)
        {
            var guard = guardObject.GetComponent<Unit>();
            if (guard == null || guard == this || !guard.isAlive || !IsEnemyTo(guard)) return false;

            if (!Player.playerData.isAi)
            {
                if (TauntMessageStartBattleView.Instance != null)
                    TauntMessageStartBattleView.Instance.Show(this, guard);
                else
                    GameManager.Instance.StartBattle(this, guard);
            }

            return true;
        }

        public void AnimationChangeDirection(Vector2 direction)
        {
            if (_animator == null) return;
            direction = direction.normalized;
            _animator.SetFloat(AnimatorHorizontal, Mathf.RoundToInt(direction.x));
            _animator.SetFloat(AnimatorVertical, Mathf.RoundToInt(direction.y));
        }

        private void AnimationStartMove()
        {
            if (_animator != null) _animator.SetBool(AnimatorIsMoving, true);
            if (_audioSource != null && unitData != null && unitData.audio != null && unitData.audio.moveClip != null)
            {
                _audioSource.clip = unitData.audio.moveClip;
                _audioSource.loop = true;
                _audioSource.Play();
            }
        }

        /// <summary>
        /// Skills hooked on OnPickupResource may raise the amount before it reaches the owner.
        /// </summary>
        public void PickupResource(ResourceValue resourceValue)
        {
            OnPickupResource?.Invoke(resourceValue);
            Player.ResourceInventory.Add(resourceValue);
        }

        public bool IsEnemyTo(Unit other)
        {
            return BaseWorldObject.IsEnemyTo(other.BaseWorldObject);
        }

        public bool IsEnemyTo(Player other)
        {
            return BaseWorldObject.IsEnemyTo(other);
        }

        public bool IsEnemyTo(BaseWorldObject other)
        {
            return BaseWorldObject.IsEnemyTo(other);
        }

        #endregion

        #region Battle and end

        /// <summary>
        /// The hero and stacks leave the unit's hierarchy for the fight, so a hidden garrison's
        /// army is active on the battlefield; DeactivateUnits brings them back.
        /// </summary>
        public void StartBattle()
        {
            inBattle = true;
            if (turnBasedNavAgent != null) turnBasedNavAgent.Stop();
            foreach (var battleUnit in BattleUnits()) battleUnit.transform.parent = null;
        }

        public void EndBattle()
        {
            inBattle = false;
            OnEndBattle?.Invoke(this);
        }

        public void DeactivateUnits()
        {
            foreach (var battleUnit in BattleUnits())
            {
                battleUnit.gameObject.SetActive(false);
                battleUnit.transform.parent = transform;
            }
        }

        /// <summary>
        /// The computer's attack on another unit. Against another computer or neutral army the
        /// fight is simulated off-screen; otherwise the battle scene runs and this waits until it
        /// has ended.
        /// </summary>
        public IEnumerator<float> SiStartBattle(Unit enemy)
        {
            var enemyOwner = enemy.Player;
            if (Player.playerData.isAi && (enemyOwner == null || enemyOwner.playerData.isAi || enemyOwner.playerData.isNeutral))
            {
                var battleResult = new BattleSimulationResult();
                yield return Timing.WaitUntilDone(MonoBehaviourSingleton<BattleSimulation>.Instance.SimulateFight(this, enemy, (Action<string>) null, battleResult));
                battleResult.UpdateUnits();
                yield break;
            }

            inBattle = true;
            enemy.inBattle = true;
            MonoBehaviourSingleton<GameManager>.Instance.StartBattle(this, enemy);
            if (inBattle) yield return Timing.WaitUntilFalse(() => this != null && inBattle);
        }

        /// <summary>
        /// Raises OnDeath once (the owner drops the unit) and removes the unit with its army at
        /// the end of the frame.
        /// </summary>
        public void Die()
        {
            if (_dead) return;
            _dead = true;
            inBattle = false;
            DeactivateUnits();
            OnDeath?.Invoke(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Removes the unit at once and without OnDeath, so a load can rebuild it under the same
        /// id.
        /// </summary>
        public void Destroy()
        {
            if (Player != null) Player.RemoveUnit(this);
            DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Artifacts in equipment, then inventory, one entry per slot.
        /// </summary>
        public List<ArtifactData> GetAllItems()
        {
            return equipment.GetAllItems().Concat(inventory.slots.Where(x => x.item != null).Select(x => x.item)).ToList();
        }

        public void RemoveAllItems()
        {
            equipment.RemoveAllItems();
            inventory.RemoveAllItems();
        }

        private IEnumerable<BattleUnit> BattleUnits()
        {
            return creatures.Where(x => x != null).Cast<BattleUnit>().Append(hero).Where(x => x != null);
        }

        #endregion
    }
}
