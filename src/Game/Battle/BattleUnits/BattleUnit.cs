/*
 * Runs a unit's side of a hex-grid battle: its statistics, stack count and pooled health, range
 * checks, attack and counter-attack flow, damage intake, death and animator control. A turn starts
 * in StartTurn, which resets leftover state and then either ends the turn at once for a stunned
 * unit or hands control to BattleUnitSi for AI players. An attack builds one AttackEvent that
 * attacker and target both hold; when DealDamage is called, it moves the event through its phases
 * and feeds the precomputed result into the target's TakeDamage. A coroutine started by Attack
 * waits for the event's animations, allows a hook for an attack back, and then asks BattleManager
 * to end the turn. Subclasses supply the player, hex nodes, movement and the enemy test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradariaSettings;
using Game.Battle.BattleUnits.Attacks;
using Game.Battle.BattleUnits.BattleUnitEvents;
using Game.Battle.BattleUnits.Calculations;
using Game.Battle.BattleUnits.Data;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.BattleUnits.Modifiers.Skills;
using Game.Battle.BattleUnits.Projectiles;
using Game.HexGrids;
using TauntMessages;
using Game.World;
using Game.World.GameObjectStatistics;
using Game.World.Indicators;
using Game.World.Indicators.FloatingTexts;
using Game.World.Players;
using Game.World.Players.Units.BattleUnits.Creatures;
using MEC;
using SI;
using Steamworks.NET;
using UnityEngine;
using Utils;

namespace Game.Battle.BattleUnits
{
    [RequireComponent(typeof(AudioSource))]
    public abstract class BattleUnit : MonoBehaviour, IEntitySpeed
    {
        /// <summary>
        /// Read through indexers such as statistics[StatisticsType.Health]; Awake creates it when
        /// the inspector leaves it empty, and Init fills it from battleUnitData.baseStatistics.
        /// </summary>
        public Statistics statistics;

        public delegate void AttackEventDelegate(AttackEvent attackEvent);

        public delegate void OnEndTurnDelegate(BattleUnit battleUnit);

        public delegate void StartTurnDelegate();

        public delegate void DeathDelegate(BattleUnit battleUnit);

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly; DealDamage invokes it once per attack while the event is in its Attack phase.
        /// </summary>
        public AttackEventDelegate OnAttackEvent;

        /// <summary>
        /// Raised by EndTurn only after Reset has run and the highlight has been turned off.
        /// </summary>
        public event OnEndTurnDelegate OnEndTurn;

        /// <summary>
        /// Raised by Die before the death coroutine hides the object.
        /// </summary>
        public event DeathDelegate OnDeath;

        /// <summary>
        /// Animator parameter hashes, computed once and shared by every unit so the Animation
        /// region never looks parameters up by string.
        /// </summary>
        protected static readonly int AnimatorIsMoving = Animator.StringToHash("IsMoving");
        protected static readonly int AnimatorHorizontal = Animator.StringToHash("Horizontal");
        protected static readonly int AnimatorVertical = Animator.StringToHash("Vertical");
        protected static readonly int AnimatorAttack = Animator.StringToHash("Attack");
        protected static readonly int AnimatorHit = Animator.StringToHash("OnHit");
        protected static readonly int AnimatorOnDeath = Animator.StringToHash("OnDeath");

        /// <summary>
        /// Built by SetAnimations from the animator's controller. Attack clips under "AttackEast"
        /// and "AttackWest" are swapped in before each attack, and AnimationAttack reads the east
        /// clip's length to time the attack. It stays null when there is no animator.
        /// </summary>
        protected AnimatorOverrideController AnimatorOverrideController;

        [SerializeField] private Animator animator;

        public TauntMessagePopout tauntMessagePopoutPrefab;
        public BattleUnitData battleUnitData;

        protected AudioSource audioSource;
        /// <summary>
        /// Buffs and effects, kept apart from the skills in Modifiers; StartTurn scans this list
        /// for StunBattleModifier, and GetModifiers merges it in after Modifiers.
        /// </summary>
        public List<BattleUnitModifier> battleUnitModifiers;

        /// <summary>
        /// Set to Attack by OnAttack and back to Idle by EndAttackEvent; the one-argument Attack
        /// does nothing unless the state is Idle.
        /// </summary>
        [NonSerialized]
        public BattleUnitState BattleUnitState;

        /// <summary>
        /// The attack in progress. Attacker and target hold the same instance, and the field is
        /// null when nothing is pending; CanAttack and CanEndTurn both read it.
        /// </summary>
        protected AttackEvent AttackEvent;

        public abstract BattleUnitType BattleUnitType { get; }

        public abstract Player Player { get; }
        public virtual int OnStartBattleUnitsCount { get; private set; }
        public abstract int UnitsCount { get; set; }
        public Sprite Icon => battleUnitData.battleIcon;

        public virtual bool IsTargetable => battleUnitData.IsTargetable();

        public abstract HexNode HexNode { get; }
        public abstract HexNode HexNode2 { get; }

        public virtual Vector3 Position => HexNode.transform.position;

        public Color TeamColor => Player.playerData.tintColor;

        /// <summary>
        /// A missing Priority statistic gives float.MaxValue. A missing Health statistic gives 0,
        /// which makes CalculateUnitsCount return 0.
        /// </summary>
        public float Priority => statistics[StatisticsType.Priority]?.value ?? float.MaxValue;
        public float UnitHealth => statistics[StatisticsType.Health]?.value ?? 0f;

        public virtual bool IsAlive => UnitsCount > 0;

        /// <summary>
        /// True when no attack is pending, or when the pending one is an attack back, and only
        /// while the unit is alive.
        /// </summary>
        public virtual bool CanAttack => (AttackEvent == null || AttackEvent.IsAttackBack) && IsAlive;

        public virtual bool IsMoving => false;

        /// <summary>
        /// Takes the floor of the statistic and defaults to 1 when it is missing, so 2.7 allows two
        /// attacks back per turn; CanAttackBack compares it with attackBack.
        /// </summary>
        public int MaxAttackBack => Mathf.FloorToInt(statistics[StatisticsType.AttacksBack]?.value ?? 1);

        public Color allayColor = Color.green;
        public Color enemyColor = Color.red;
        public Color activeColor = Color.cyan;
        private SpriteOutline _spriteOutline;

        /// <summary>
        /// True from StartTurn until EndTurn or Wait; while it is set, Higlight(false) returns
        /// early, so the active unit keeps its outline.
        /// </summary>
        [NonSerialized]
        public bool isActive;

        /// <summary>
        /// Health is pooled across the whole stack. StartBattle() sets maxHealth to UnitHealth *
        /// UnitsCount, so 10 units of 12 health give 120. TakeDamage subtracts from it and Heal
        /// adds to it, up to maxHealth.
        /// </summary>
        public float health;
        public float maxHealth;
        /// <summary>
        /// Counts the attacks back made this turn. Attack increments it on the counter-attacking
        /// target, and Reset sets it back to 0.
        /// </summary>
        public int attackBack;
        /// <summary>
        /// Handle of the _EndTurnAfterAttack coroutine. Reset kills and clears it, and the
        /// coroutine ends the turn only while the handle is still set.
        /// </summary>
        private CoroutineHandle? endTurnHandle;
        /// <summary>
        /// Horizontal facing; LookAtDirection sends a positive value as Horizontal 1 and any other
        /// value as 0.
        /// </summary>
        public float xFaceDir;
        /// <summary>
        /// Set true at battle start and by EndTurn, and set false by Wait and OnAttack.
        /// </summary>
        public bool canWait;
        private CoroutineHandle? _dieCorutine;

        public BattleUnitHitFloatingText battleUnitHitFloatingTextPrefab;
        public BattleUnitDeathFloatingText battleUnitDeathFloatingTextPrefab;

        /// <summary>
        /// Skills from battleUnitData.skills, appended by Init.
        /// </summary>
        protected List<BattleUnitModifier> Modifiers = new List<BattleUnitModifier>();

        /// <summary>
        /// Builds a new list on every call: own Modifiers, then battleUnitModifiers with nulls
        /// removed, then the hex node's modifiers, which are not filtered. For example, two skills,
        /// one buff and one node effect give four entries in that order. If Modifiers is null, only
        /// the node's modifiers are returned.
        /// </summary>
        public virtual List<BattleUnitModifier> GetModifiers()
        {
            List<BattleUnitModifier> stack = null;
            if (HexNode != null)
            {
                stack = HexNode.GetModifiers();
            }
            else
            {
                // With no node an empty list is used, so the concatenation below still works.
                stack = new List<BattleUnitModifier>();
            }


            if (Modifiers == null)
            {
                return stack;
            }

            // Own modifiers and buffs come first, without nulls, followed by those from the
            // current hex node.
            return Modifiers
                .Concat(battleUnitModifiers)
                .Where(x => x != null)
                .Concat(stack)
                .ToList();
        }

        /// <summary>
        /// Falls back to the Animator on the same GameObject when the serialized field is empty;
        /// Init also overwrites the field with GetComponent.
        /// </summary>
        protected Animator Animator
        {
            get
            {
                if (animator == null)
                {
                    animator = GetComponent<Animator>();
                }

                return animator;
            }
        }

        protected virtual void Awake()
        {
            if (statistics == null)
            {
                statistics = new Statistics();
            }

            // RequireComponent guarantees the AudioSource. SpriteOutline may be absent, and when
            // it is, Higlight does nothing.
            audioSource = GetComponent<AudioSource>();
            _spriteOutline = GetComponent<SpriteOutline>();
        }

        /// <summary>
        /// Turning on draws the outline in the colour from GetOutlineColor. Turning off removes it
        /// unless the unit is active, so a pointer leaving the acting unit does not clear its
        /// outline.
        /// </summary>
        public void Higlight(bool on)
        {
            if (_spriteOutline == null)
            {
                return;
            }

            if (isActive && on == false)
            {
                return;
            }

            if (on == false)
            {
                _spriteOutline.OutlineOff();
                return;
            }

            _spriteOutline.OutlineOn(GetOutlineColor());
        }

        /// <summary>
        /// Compares instance IDs with BattleManager.Instance.current. It gives activeColor when
        /// there is no current unit or this is the current unit; otherwise IsEnemyTo(current)
        /// chooses between the enemy and ally colours.
        /// </summary>
        private Color GetOutlineColor()
        {
            BattleUnit current = BattleManager.Instance.current;

            if (current == null)
            {
                return activeColor;
            }

            if (current.gameObject.GetInstanceID() == gameObject.GetInstanceID())
            {
                return activeColor;
            }

            if (IsEnemyTo(current))
            {
                return enemyColor;
            }

            return allayColor;
        }

        /// <summary>
        /// Stamps the phase on the event and then lets each modifier from GetModifiers react, in
        /// that list's order. A null event does nothing.
        /// </summary>
        private void SetAttackEventType(AttackEvent attackEvent, BattleUnitEventType battleUnitEventType)
        {
            if (attackEvent == null)
            {
                return;
            }

            attackEvent.BattleUnitEventType = battleUnitEventType;

            foreach (var modifier in GetModifiers())
            {
                modifier.OnAttackEvent(attackEvent);
            }
        }

        /// <summary>
        /// Must run before the unit is used, because statistics, skills and the override controller
        /// all come from the data. SetAnimations depends on battleUnitData having been set first.
        /// </summary>
        public virtual void Init(BattleUnitData battleUnitData)
        {
            this.battleUnitData = battleUnitData;
            statistics.Init(battleUnitData.baseStatistics);
            animator = GetComponent<Animator>();
            Modifiers.AddRange(battleUnitData.skills);
            SetAnimations();
        }

        public void LookAt(float xDirToLook)
        {
            xFaceDir = xDirToLook;
            LookAtDirection();
        }

        /// <summary>
        /// Places the unit, sets its facing and sets the state to Idle, but leaves health alone;
        /// the parameterless overload sets maxHealth and health.
        /// </summary>
        public virtual void StartBattle(Transform startTransform, float xDirToLook)
        {
            canWait = true;
            OnStartBattleUnitsCount = UnitsCount;
            transform.position = startTransform.position;
            xFaceDir = xDirToLook;
            BattleUnitState = BattleUnitState.Idle;
            LookAtDirection();
        }

        public virtual void StartBattle()
        {
            canWait = true;
            OnStartBattleUnitsCount = UnitsCount;
            // Only computed at battle start; after that, Heal derives UnitsCount back from health.
            maxHealth = UnitHealth * UnitsCount;
            health = maxHealth;
            canWait = true;
        }

        public event StartTurnDelegate OnStartTurn;

        public virtual void StartTurn()
        {
            // No turn is taken once the battle has ended.
            if (BattleManager.Instance.battleManagerState == BattleManagerState.EndBattle)
            {
                return;
            }

            // Clears any leftover attack, end-turn coroutine and attackBack count before the new
            // turn begins.
            Reset();
            isActive = true;
            Higlight(true);

            // A stunned unit is highlighted and then ends its turn straight away through
            // BattleManager, skipping OnStartTurn and the AI.
            if (battleUnitModifiers.Any(x => x is StunBattleModifier))
            {
                BattleManager.Instance.EndTurn(this);
                return;
            }

            OnStartTurn?.Invoke();

            if (Player != null)
            {
                // Units of AI players, or every unit when playerUnitsAreAlsoSi is set, run the
                // BattleUnitSi coroutine; other units wait for player input.
                if (Player.playerData.isAi || BattleUnitSi.Instance.playerUnitsAreAlsoSi)
                {
                    Timing.RunCoroutine(BattleUnitSi.Instance.Run(this));
                }
            }
        }

        /// <summary>
        /// Both helpers scan BattleManager.Instance.Queue for valid enemies, using AttackRange or
        /// range 1. GetAttack uses the melee version to forbid ranged attacks while an enemy is
        /// adjacent.
        /// </summary>
        public bool HasTargetsInRange() => BattleManager.Instance.Queue.Where(IsValidTarget).Any(IsTargetInAttackRange);
        public bool HasTargetsInMeleeRange() => BattleManager.Instance.Queue.Where(IsValidTarget).Any(IsTargetInMeleeRange);

        /// <summary>
        /// Blocks while the current attack has not dealt its damage or its EndTime has not been
        /// reached, and both must clear. For example, damage dealt at t=3.0 with EndTime 3.4 keeps
        /// this false until 3.4.
        /// </summary>
        public bool CanEndTurn()
        {
            if (AttackEvent != null)
            {
                if (AttackEvent.AttackEnded == false)
                {
                    return false;
                }

                if (Time.time < AttackEvent.EndTime)
                {
                    return false;
                }
            }

            return true;
        }

        public virtual bool EndTurn()
        {
            // Unlike CanEndTurn, this refuses only when the attack is unfinished and its EndTime
            // is also still ahead.
            if (AttackEvent != null && AttackEvent.AttackEnded == false && Time.time < AttackEvent.EndTime)
            {
                return false;
            }

            Reset();

            canWait = true;
            isActive = false;
            Higlight(false);
            OnEndTurn?.Invoke(this);
            return true;
        
        }

        /// <summary>
        /// Ends the attack and restores facing. It kills a pending end-turn coroutine so that
        /// coroutine cannot call BattleManager.EndTurn later, and sets attackBack to 0.
        /// </summary>
        private void Reset()
        {
            EndAttackEvent();
            LookAtDirection();

            if (endTurnHandle.HasValue)
            {
                if (endTurnHandle.Value.IsRunning)
                {
                    Timing.KillCoroutines(endTurnHandle.Value);
                }
            }

            endTurnHandle = null;
            attackBack = 0;
        }

        private void EndAttackEvent()
        {
            AttackEvent?.Clear();
            // Only this unit's reference is dropped; the other side of the attack keeps its own
            // reference to the same instance.
            AttackEvent = null;
            BattleUnitState = BattleUnitState.Idle;
        }

        public void Attack(BattleUnit target)
        {
            if (BattleUnitState != BattleUnitState.Idle)
            {
                return;
            }

            Attack(target, 1);
        }

        /// <summary>
        /// After an attack: wait a short delay and then for CanEndTurn, give the attack-back hook a
        /// turn, turn survivors back to their facing, pause, and end the turn.
        /// </summary>
        private IEnumerator<float> _EndTurnAfterAttack(AttackEvent attackEvent)
        {
            // wait for attack results popout
            yield return Timing.WaitForOneFrame;
            // The delay is 0.2s divided by battleSpeed, with speeds below 1 treated as 1 and the
            // result kept at 0.05s or more: speed 2 gives 0.1s, and speed 8 gives 0.025s, raised
            // to 0.05s.
            yield return Timing.WaitForSeconds(Math.Max(0.05f, 0.2f / Math.Max(SettingsManager.Settings.battleSpeed, 1f)));

            while (CanEndTurn() == false)
            {
                yield return Timing.WaitForOneFrame;
            }

            // The base hook always returns true, so the second wait always happens here; overrides
            // decide whether to wait again.
            if (AttackBack(attackEvent))
            {
                yield return Timing.WaitForOneFrame;
                yield return Timing.WaitForSeconds(Math.Max(0.05f, 0.2f / Math.Max(SettingsManager.Settings.battleSpeed, 1f)));

                while (CanEndTurn() == false)
                {
                    yield return Timing.WaitForOneFrame;
                }
            }

            if (attackEvent.Source != null)
            {
                if (attackEvent.Source.IsAlive)
                {
                    attackEvent.Source.LookAtDirection();
                }
            }

            if (attackEvent.Target != null)
            {
                if (attackEvent.Target.IsAlive)
                {
                    attackEvent.Target.LookAtDirection();
                }
            }

            // A fixed one-second pause before the turn is handed back.
            yield return Timing.WaitForSeconds(1f);

            // Reset clears the handle, so a turn that was already reset is not ended again here.
            if (endTurnHandle.HasValue)
            {
                BattleManager.Instance.EndTurn(this);
            }
        }

        protected virtual void OnAttack()
        {
            canWait = false;
            BattleUnitState = BattleUnitState.Attack;
        }

        /// <summary>
        /// The enemy test runs from the target's side, as target.IsEnemyTo(this).
        /// </summary>
        public bool IsValidTarget(BattleUnit target) => target != null && target.IsTargetable && target.IsAlive && target.IsEnemyTo(this);

        protected virtual bool AttackBack(AttackEvent target)
        {
            return true;
        }

        public bool Attack(BattleUnit target, int attacksCount, bool isCounterAttack = false, bool isAttackBack = false)
        {
            if (target == null || !target.IsTargetable)
            {
                return false;
            }

            // Null means no attack is possible, for example a ranged unit with an enemy next to
            // it, so the attack is abandoned.
            var attack = GetAttack(target);

            if (attack == null)
            {
                return false;
            }

            // When the target can counter-attack, it strikes first: its attackBack goes up and its
            // counter-attack replaces this attack. Passing isCounterAttack=true stops that call
            // from recursing.
            if (CanCounterAttack(target) && isCounterAttack == false && isAttackBack == false)
            {
                target.attackBack++;
                return target.Attack(this, 1, true);
            }

            OnAttack();

            // The damage result is calculated now by DealDamageCalculation, but it is applied
            // later in DealDamage.
            AttackEvent = new AttackEvent
            {
                Source = this,
                AttacksCount = attacksCount,
                Target = target,
                BattleUnitEventType = BattleUnitEventType.PreAttack,
                Attack = attack,
                AttackResult = DealDamageCalculation.GetAttackResult(this, target),
                IsAttackBack = isAttackBack,
                IsCounterAttack = isCounterAttack,
                AttackEnded = false
            };

            // The target shares the event, so its CanAttack and CanEndTurn see the attack in
            // progress.
            target.AttackEvent = AttackEvent;

            AnimationChangeDirection(target.transform.position - transform.position);
            target.AnimationChangeDirection(transform.position - target.transform.position);
            // The clips are swapped before the trigger so that AnimationAttack reads the new
            // clip's length into EndTime.
            SetAttackAnimation(attack.attackEast, attack.attackWest);
            AnimationAttack(AttackEvent);

            // For a counter-attack, the target is the unit whose turn it is, so that unit's
            // end-turn coroutine starts. An attack back starts no coroutine, and a normal attack
            // starts this unit's own.
            if (isCounterAttack && isAttackBack == false)
            {
                AttackEvent.Target.endTurnHandle = Timing.RunCoroutine(AttackEvent.Target._EndTurnAfterAttack(AttackEvent));
            }
            else if (isAttackBack == false)
            {
                endTurnHandle = Timing.RunCoroutine(_EndTurnAfterAttack(AttackEvent));
            }

            return true;
        }

        public void PlayAttackAudio()
        {
            // Needs AttackEvent to be set; it plays the current attack's clip.
            audioSource.PlayOneShot(AttackEvent.Attack.audio);
        }

        /// <summary>
        /// Called on the attacker, but every check concerns the target: it must be able to attack
        /// back and must carry a CounterAttackSkill.
        /// </summary>
        public virtual bool CanCounterAttack(BattleUnit target)
        {
            if (CanAttackBack(target))
            {
                return target.GetModifiers().Any(x => x is CounterAttackSkill);
            }

            return false;
        }

        /// <summary>
        /// The target must be a Creature that is alive, has attackBack below MaxAttackBack and is
        /// adjacent. With MaxAttackBack 1, a single counter sets attackBack to 1 and blocks any
        /// more.
        /// </summary>
        public bool CanAttackBack(BattleUnit target) => target is Creature && target.IsAlive && target.attackBack < target.MaxAttackBack && target.IsTargetInMeleeRange(this);


        /// <summary>
        /// Runs the phases in order: Attack phase modifiers, OnAttackEvent, the taunt, achievement
        /// damage, the target's TakeDamage (which runs AfterHit), and then AfterAttack. Setting
        /// AttackEnded lets CanEndTurn pass once EndTime is reached.
        /// </summary>
        public virtual void DealDamage()
        {
            SetAttackEventType(AttackEvent, BattleUnitEventType.Attack);
            OnAttackEvent?.Invoke(AttackEvent);

            // The taunt is shown at most once per event and never for an attack back.
            if (AttackEvent.MessageShown == false && AttackEvent.IsAttackBack == false)
            {
                AttackEvent.MessageShown = TauntMessagePopout.ShowMessage(tauntMessagePopoutPrefab, AttackEvent.Source, AttackEvent.Target, TauntMessageEvent.Attack);
            }

            if (AttackEvent.Source.Player.IsValidForAchievements)
            {
                SteamAchievementsManager.Instance.DealDamage(AttackEvent.AttackResult.Damage);
            }

            AttackEvent.Target.TakeDamage(AttackEvent);
            SetAttackEventType(AttackEvent, BattleUnitEventType.AfterAttack);
            AttackEvent.AttackEnded = true;
        }

        /// <summary>
        /// The hit animation pushes the shared event's EndTime to now plus the hit clip length, so
        /// the attacker's CanEndTurn also waits for the hit reaction.
        /// </summary>
        protected virtual void TakeDamage(AttackEvent incomingAttackEvent)
        {
            incomingAttackEvent.LogDamage();
            AnimationHit(incomingAttackEvent);

            if (incomingAttackEvent.MessageShown == false && AttackEvent.IsAttackBack == false)
            {
                incomingAttackEvent.MessageShown = TauntMessagePopout.ShowMessage(tauntMessagePopoutPrefab, incomingAttackEvent.Target, incomingAttackEvent.Source, TauntMessageEvent.Defend);
            }

            SetAttackEventType(incomingAttackEvent, BattleUnitEventType.AfterHit);

            TakeDamage(incomingAttackEvent.AttackResult);

            incomingAttackEvent.LogDeaths();
        }

        /// <summary>
        /// Subtracts the damage from pooled health and UnitsDied from the count. Health below zero
        /// clamps both to zero, so health 30 with 45 damage gives health 0, count 0, and then Die.
        /// </summary>
        public virtual void TakeDamage(AttackResult attackResult)
        {
            audioSource.PlayOneShot(battleUnitData.battleUnitAudioData.hit);
            AnimationHit();
            health -= attackResult.Damage;
            UnitsCount -= attackResult.UnitsDied;

            if (health < 0)
            {
                health = 0;
                UnitsCount = 0;
            }

            TakeDamagePopout(attackResult);
            UnitsDiedPopout(attackResult.UnitsDied);

            if (!IsAlive)
            {
                Die();
            }
        }

        /// <summary>
        /// For direct damage, the number of units that die is derived by
        /// DealDamageCalculation.UnitsToDie.
        /// </summary>
        public virtual void TakeDamage(float damage) => TakeDamage(new AttackResult
        {
            Damage = damage,
            UnitsDied = DealDamageCalculation.UnitsToDie(this, damage)
        });

        public virtual void ShootProjectile()
        {
            var rangedAttack = battleUnitData.rangedAttack;

            var xDif = (AttackEvent.Target.transform.position - transform.position).x;

            // Chooses the offset by the sign of the x difference to the target; an equal x uses
            // the west offset.
            var startOffset = xDif > 0 ? rangedAttack.eastStartOffset : rangedAttack.westStartOffset;

            Instantiate(rangedAttack.projectileData.prefab, transform.position + startOffset, Quaternion.identity).Attack(this, AttackEvent.Target, rangedAttack.projectileData);
        }

        /// <summary>
        /// A unit may occupy a second hex (HexNode2), so all four pairings of this unit's nodes and
        /// the target unit's nodes are checked, and any one within range is enough. For example, at
        /// range 1 a target whose main node is 2 away but whose second node is 1 away is in range.
        /// A null target node gives false, and this unit having no node gives true.
        /// </summary>
        protected virtual bool IsInRange(HexNode battleUnitHexNode, int range)
        {
            if (battleUnitHexNode == null)
            {
                return false;
            }

            if (HexNode == null)
            {
                return true;
            }


            bool isInRange1 = HexNode.hexCoordinates.GetDistance(battleUnitHexNode.hexCoordinates) <= range;
            bool isInRange2 = false;
            bool isInRange3 = false;
            bool isInRange4 = false;

            if (battleUnitHexNode.battleUnit != null && battleUnitHexNode.battleUnit.HexNode2 != null)
            {
                isInRange2 = HexNode.hexCoordinates.GetDistance(battleUnitHexNode.battleUnit.HexNode2.hexCoordinates) <= range;
            }

            if (HexNode2 != null)
            {
                isInRange3 = HexNode2.hexCoordinates.GetDistance(battleUnitHexNode.hexCoordinates) <= range;

                if (battleUnitHexNode.battleUnit != null && battleUnitHexNode.battleUnit.HexNode2 != null)
                {
                    isInRange4 = HexNode2.hexCoordinates.GetDistance(battleUnitHexNode.battleUnit.HexNode2.hexCoordinates) <= range;
                }
            }

            return isInRange1 || isInRange2 || isInRange3 || isInRange4;
        }

        /// <summary>
        /// Reads the statistic without the null fallback used elsewhere, so it expects AttackRange
        /// to be present; the cast truncates, so 2.9 gives 2.
        /// </summary>
        public int AttackRange() => (int) statistics[StatisticsType.AttackRange].value;

        public virtual bool IsTargetInAttackRange(BattleUnit battleUnit)
        {
            if (battleUnit == null)
            {
                return false;
            }

            if (battleUnit.HexNode == null)
            {
                return false;
            }

            return IsInRange(battleUnit.HexNode, AttackRange());
        }

        public virtual bool IsTargetInMeleeRange(BattleUnit battleUnit)
        {
            return IsInRange(battleUnit.HexNode, 1);
        }

        public abstract bool IsEnemyTo(BattleUnit other);

        public abstract bool MoveTo(HexNode hexNode);

        public abstract IEnumerator<float> _MoveTo(HexNode hexNode, HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult);

        public abstract bool CanMoveTo(HexNode hexNode);

        /// <summary>
        /// An adjacent target gets the melee attack. Otherwise a ranged unit with any enemy
        /// adjacent gets null, and everything else gets rangedAttack, which may itself be null.
        /// </summary>
        public virtual BaseAttack GetAttack(BattleUnit target)
        {
            if (IsTargetInMeleeRange(target))
            {
                return battleUnitData.meleeAttack;
            }

            if (battleUnitData.rangedAttack != null && HasTargetsInMeleeRange())
            {
                return null;
            }

            return battleUnitData.rangedAttack;
        }

        /// <summary>
        /// Capped at maxHealth; the count is then rebuilt from health, so health 50 with UnitHealth
        /// 12 gives ceil(4.17) = 5 units.
        /// </summary>
        public void Heal(float amount)
        {
            health += amount;

            if (health > maxHealth)
            {
                health = maxHealth;
            }

            UnitsCount = CalculateUnitsCount();
        }

        protected virtual int CalculateUnitsCount()
        {
            // Zero or negative unit health returns 0 rather than dividing. The ceiling counts a
            // partly damaged unit as a whole one.
            if (UnitHealth < 0f || Math.Abs(UnitHealth) < Mathf.Epsilon)
            {
                return 0;
            }

            return Mathf.CeilToInt(health / UnitHealth);
        }

        public abstract void SelectAsTarget(HexNode targetNode = null);

        /// <summary>
        /// _Die deactivates the object before it clears the handle, so this also runs on a normal
        /// death, stopping the coroutine and turning the outline off.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (_dieCorutine.HasValue)
            {
                Timing.KillCoroutines(_dieCorutine.Value);
                Higlight(false);
            }
        }

        /// <summary>
        /// The object is hidden after the east death clip's length; CancelWith stops the coroutine
        /// if the GameObject goes away first.
        /// </summary>
        public virtual void Die()
        {
            AnimationDeath();
            OnDeath?.Invoke(this);
           
            _dieCorutine = Timing.RunCoroutine(_Die().CancelWith(gameObject));
        }

        private IEnumerator<float> _Die()
        {
            yield return Timing.WaitForSeconds(battleUnitData.animations.deathEast.length);
            gameObject.SetActive(false);
            _dieCorutine = null;
        }

        public void TakeDamagePopout(AttackResult attackResult)
        {
            // The hit text is placed at HexNode, so it needs a node. The death text appears only
            // when at least one unit died.
            if (battleUnitHitFloatingTextPrefab != null)
            {
                var damageNumber = Instantiate(battleUnitHitFloatingTextPrefab);
                damageNumber.Pop(HexNode.transform.position, attackResult);
            }
        }


        public void UnitsDiedPopout(int killedUnits)
        {
            if (battleUnitDeathFloatingTextPrefab != null && killedUnits > 0)
            {
                var damageNumber = Instantiate(battleUnitDeathFloatingTextPrefab);
                damageNumber.Pop(Position, killedUnits);
            }
        }

        public virtual bool IsTargetInMovementRange(BattleUnit battleUnit)
        {
            return false;
        }

        /// <summary>
        /// Gives up the active state without Reset or OnEndTurn. Because canWait becomes false, a
        /// unit can wait at most once until EndTurn or StartBattle sets it true again.
        /// </summary>
        public void Wait()
        {
            canWait = false;
            isActive = false;
            Higlight(false);
        }

        #region Animation

        /// <summary>
        /// Each axis becomes 1 when positive and 0 otherwise, so (-3, 2) gives Horizontal 0 and
        /// Vertical 1.
        /// </summary>
        protected void AnimationChangeDirection(Vector2 direction)
        {
            Animator.SetFloat(AnimatorHorizontal, direction.x > 0 ? 1 : 0);
            Animator.SetFloat(AnimatorVertical, direction.y > 0 ? 1 : 0);
        }

        protected void SetAttackAnimation(AnimationClip attackEast, AnimationClip attackWest)
        {
            AnimatorOverrideController["AttackEast"] = attackEast;
            AnimatorOverrideController["AttackWest"] = attackWest;
        }

        protected void AnimationStopMove()
        {
            Animator.SetBool(AnimatorIsMoving, false);
            LookAtDirection();
        }

        protected void AnimationStartMove()
        {
            Animator.SetBool(AnimatorIsMoving, true);
        }

        protected void AnimationAttack(AttackEvent attackEvent)
        {
            Animator.SetTrigger(AnimatorAttack);
            // EndTime always uses the "AttackEast" clip's length, whatever the facing.
            attackEvent.EndTime = Time.time + AnimatorOverrideController["AttackEast"].length;
        }

        protected void AnimationHit(AttackEvent attackEvent)
        {
            Animator.SetTrigger(AnimatorHit);
            attackEvent.EndTime = Time.time + battleUnitData.animations.hitEast.length;
        }

        protected void AnimationHit()
        {
            Animator.SetTrigger(AnimatorHit);
        }

        protected void AnimationDeath()
        {
            Animator.SetTrigger(AnimatorOnDeath);
        }

        /// <summary>
        /// A zero delay applies the facing now; otherwise a coroutine applies whatever xFaceDir
        /// holds once the delay has passed.
        /// </summary>
        protected void LookAtDirection(float delay = 0f)
        {
            if (Math.Abs(delay) < float.Epsilon)
            {
                AnimationChangeDirection(new Vector2(xFaceDir, 0f));
                return;
            }
            
            Timing.RunCoroutine(_LookAtDirection(delay));
        }

        protected IEnumerator<float> _LookAtDirection(float delay)
        {
            yield return Timing.WaitForSeconds(delay);
            AnimationChangeDirection(new Vector2(xFaceDir, 0f));
        }

        #endregion

        /// <summary>
        /// Wraps the existing controller so clips can be replaced by name; the attack clips are
        /// filled in per attack later. With no animator it logs a warning and leaves the override
        /// controller null.
        /// </summary>
        protected void SetAnimations()
        {
            var animations = battleUnitData.animations;

            if (Animator != null)
            {
                AnimatorOverrideController = new AnimatorOverrideController(Animator.runtimeAnimatorController)
                {
                    ["IdleEast"] = animations.idleEast,
                    ["IdleWest"] = animations.idleWest,
                    ["MoveEast"] = animations.moveEast,
                    ["MoveWest"] = animations.moveWest,
                    ["HitEast"] = animations.hitEast,
                    ["HitWest"] = animations.hitWest,
                    ["DeathEast"] = animations.deathEast,
                    ["DeathWest"] = animations.deathWest
                };
                
                
                Animator.runtimeAnimatorController = AnimatorOverrideController;
                return;
            }
            
            
            Debug.LogWarning("(" + battleUnitData.name + ") BattleUnit -> SetAnimations animator or creatureData is null.");
        }

        /// <summary>
        /// A weighted sum of statistics multiplied by UnitsCount. For example, Strenght 5,
        /// MaxHealth 10 and Armor 2 with nothing else give 20+30+6 = 56, and 10 units give 560.
        /// </summary>
        public virtual float GetPower()
        {
            var result = 0f;

            result += (statistics[StatisticsType.Strenght]?.value ?? 0f) * 4;
            result += (statistics[StatisticsType.MaxHealth]?.value ?? 0f) * 3;
            result += (statistics[StatisticsType.Armor]?.value ?? 0f) * 3;
            result += (statistics[StatisticsType.ArmorPenetration]?.value ?? 0f) * 3;
            result += (statistics[StatisticsType.AttackRange]?.value ?? 0f) * 2;

            var criticalDamage = (statistics[StatisticsType.CriticalDamage]?.value ?? 1f);
            result += (statistics[StatisticsType.CriticalChance]?.value ?? 0f) * (1f + criticalDamage);

            // Movement range counts only for units whose AttackRange is 1 or missing.
            if (Math.Abs((statistics[StatisticsType.AttackRange]?.value ?? 1f) - 1f) < float.Epsilon)
            {
                result += (statistics[StatisticsType.MovmentRange]?.value ?? 0f) * 2;
            }

            result += (statistics[StatisticsType.Priority]?.value ?? 0f) * 1;


            return result * UnitsCount;
        }

        public virtual void SetSpeed(float speed)
        {
            // Scales animation playback for IEntitySpeed.
            Animator.speed = speed;
        }

        protected virtual void FixedUpdate()
        {
            // Outside the Battle state, every active unit hides itself.
            if (GameManager.Instance.currentGameState != GameState.Battle)
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public virtual void FixPosition()
        {
            
        }
    }
}
