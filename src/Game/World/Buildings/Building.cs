/*
 * Manages a map building's two unit slots: a garrison (defending) unit and a visiting entrance
 * unit. It routes clicks, unit arrivals and AI visits either into a battle against the garrison or
 * into opening the building. Awake wires audio, animations and the world-object click. Start wires
 * the Interactable's click, enter/leave and tooltip events, and creates the hidden base defender
 * if none was assigned. Open and OpenBySi start a battle when a living defender is hostile to the
 * visitor, and BattleEnd opens the building for the entrance unit if the attacker won; otherwise
 * OpenBuilding transfers ownership and shows the view. The slot setters keep death subscriptions
 * and enter/leave events in step with the swap and move methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.Simulator;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using MEC;
using Music;
using UI.Battle;
using UI.ToolTips;
using UI.World.BuildingsViews;
using UnityEngine;
using Utils.Extensions;
using Random = UnityEngine.Random;

namespace Game.World.Buildings
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(BaseWorldObject))]
    public abstract class Building : MonoBehaviour
    {
        /// <summary>
        /// Animator parameter hashes are computed once and shared by every building, so the
        /// controller must define an IsEmpty bool and Action and Disappear triggers.
        /// </summary>
        private static readonly int IsEmptyAnimationId = Animator.StringToHash("IsEmpty");
        private static readonly int ActionAnimationId = Animator.StringToHash("Action");
        private static readonly int DisappearAnimationId = Animator.StringToHash("Disappear");

        public Fraction fraction;

        public string buildingName;
        
        public List<UnitData> startingUnits;

        /// <summary>
        /// When set, Open first shows BuildingStartBattleView with startBattleMessage and starts
        /// the battle only through its callback.
        /// </summary>
        public bool showStartBattleNotification;
        public string startBattleMessage;

        //Defending by Base 
        [SerializeField] 
        public Unit baseDefendingUnit;

        //Defending 
        [SerializeField]
        private Unit defendingUnit;

        /// <summary>
        /// DefendingUnit's setter raises remove for the old unit before the new one is stored, and
        /// add after the new one has been hidden.
        /// </summary>
        public event AddDefendingUnitDelegate OnAddDefendingUnit;
        public event RemoveDefendingUnitDelegate OnRemoveDefendingUnit;

        public delegate void AddDefendingUnitDelegate(Unit unit);

        public delegate void RemoveDefendingUnitDelegate(Unit unit);

        /// <summary>
        /// Identity comes from the world object, so the building and its BaseWorldObject share one
        /// Id.
        /// </summary>
        public Guid Id => this.BaseWorldObject.Id;

        public UnitData StartingUnit
        {
            get
            {
                var list = this.startingUnits;
                // Shuffles by giving each non-null entry a fresh random key and taking the
                // smallest, so each read returns a random entry; a null or empty list gives null.
                // For example, with entries A, B and C keyed 0.7, 0.2 and 0.9, the read returns B,
                // and the next read will likely differ.
                return list?.Where(x => x != null).OrderBy(x => Random.Range(0.0f, 1.0f)).FirstOrDefault();
            }
        }

        public Unit DefendingUnit
        {
            get
            {
                // With no assigned garrison the base defender stands in, and the getter creates it
                // here from GameData's default unit if Start has not yet done so, owned like the
                // building and kept inactive.
                if (defendingUnit == null)
                {
                    if (baseDefendingUnit == null)
                    {
                        baseDefendingUnit = Instantiate(MonoBehaviourSingleton<GameData>.Instance.buildingBaseUnitPrefab, transform);
                        baseDefendingUnit.Init(MonoBehaviourSingleton<GameData>.Instance.buildingBaseUnitData);
                        baseDefendingUnit.BaseWorldObject.SilentSetOwnerOrNeutral(owner);
                        baseDefendingUnit.gameObject.SetActive(false);
                    }

                    return baseDefendingUnit;
                }

                return defendingUnit;
            }
            set
            {
                // The old unit is unsubscribed first, so its later death can no longer clear a
                // slot it has left.
                if (defendingUnit != null)
                {
                    defendingUnit.OnDeath -= DefendingUnitOnDeath;
                    OnRemoveDefendingUnit?.Invoke(defendingUnit);
                }

                defendingUnit = value;

                if (defendingUnit != null)
                {
                    defendingUnit.OnDeath += DefendingUnitOnDeath;
                    // A garrison is hidden from the map and reparented under the building below.
                    defendingUnit.SetActive(false);
                    OnAddDefendingUnit?.Invoke(defendingUnit);
                    // Ownership is rewritten silently only when the GameObject of the unit's owner
                    // differs from that of the building's owner, compared by instance ID.
                    if (defendingUnit.BaseWorldObject.GetOwner().gameObject.GetInstanceID() !=
                        owner.gameObject.GetInstanceID())
                        defendingUnit.BaseWorldObject.SilentSetOwnerOrNeutral(owner);

                    defendingUnit.transform.parent = transform;
                }
            }
        }

        private void DefendingUnitOnDeath(Unit unit)
        {
            // Clearing through the property makes the getter fall back to baseDefendingUnit and
            // raises OnRemoveDefendingUnit for the dead unit.
            this.DefendingUnit = null;
        }

        private Animator _animator;

        [SerializeField]
        private Unit entranceUnit;

        [SerializeField] public InstanceAudioMixer instanceAudioMixer;

        public bool canOpenIfNotInRange;

        public Unit EntranceUnit
        {
            get => entranceUnit;
            set
            {
                if (entranceUnit != null)
                {
                    entranceUnit.OnDeath -= EntranceUnitOnDeath;
                    OnUnitLeave?.Invoke(entranceUnit);
                }
                
                entranceUnit = value;
                
                if (entranceUnit != null)
                {
                    entranceUnit.OnDeath += EntranceUnitOnDeath;
                }

                // The base defender never counts as an arrival, so placing it at the entrance
                // neither moves it nor raises OnUnitEnter; no enter event fires either while
                // baseDefendingUnit is still null. Setting null raises only the leave event above.
                if (entranceUnit != null && baseDefendingUnit != null &&
                    entranceUnit.gameObject.GetInstanceID() != baseDefendingUnit.gameObject.GetInstanceID())
                {
                    if (!entranceUnit.IsActive())
                    {
                        // A hidden unit, such as a former garrison, reappears at the
                        // Interactable's position before the enter event.
                        entranceUnit.transform.position = baseWorldObject.Interactable.transform.position;
                        entranceUnit.SetActive(true);
                    }
                    OnUnitEnter?.Invoke(entranceUnit);
                }
            }
        }

        private void EntranceUnitOnDeath(Unit unit)
        {
            // Clearing through the property raises OnUnitLeave for the dead visitor.
            this.EntranceUnit = null;
        }

        [NonSerialized] public bool loaded;

        public BaseWorldObject baseWorldObject;

        public BaseWorldObject BaseWorldObject
        {
            get
            {
                // RequireComponent guarantees the component exists, so this lookup runs once and
                // then the cached field is returned.
                if (baseWorldObject == null)
                    baseWorldObject = GetComponent<BaseWorldObject>();
                return baseWorldObject;
            }
        }

        public BuildingData buildingData;

        /// <summary>
        /// Read from the world object on every access rather than cached, so an owner change is
        /// seen at once.
        /// </summary>
        public Player owner => BaseWorldObject?.GetOwner();
        private bool tooltipShowed;
        /// <summary>
        /// Frame number of the last click-driven open; -1 never equals Time.frameCount, so the
        /// first click always gets through.
        /// </summary>
        private int clickOpenFrame = -1;
        

        protected virtual void Awake()
        {
            // The mixer is initialised from buildingData, so a building carrying
            // InstanceAudioMixer needs buildingData assigned.
            instanceAudioMixer = GetComponent<InstanceAudioMixer>();
            if (instanceAudioMixer != null)
                instanceAudioMixer.Init(buildingData.musicQueues, buildingData.delayBetweenTracks);

            _animator = GetComponent<Animator>();
            SetAnimations();

            // A blank per-instance name falls back to the shared name from buildingData.
            if (string.IsNullOrWhiteSpace(buildingName))
                buildingName = buildingData.buildingName;

            
            // Clicks are subscribed on both the object and its Interactable, and they go to
            // different OnClick overloads depending on which event fires; one click raises both,
            // and the first that opens the building opens it (OpenOnClick).
            this.BaseWorldObject.mouseUp.AddListener(OnClick);
        }

        protected virtual void Start()
        {
            // The first action animation is delayed by a random amount up to playActionRestTime,
            // so buildings do not all play their action animations at the same moment.
            nextActionTime = Time.time + Random.Range(0.0f, playActionRestTime);

            baseWorldObject = GetComponent<BaseWorldObject>();
            baseWorldObject.Interactable.mouseUp.AddListener(OnClick);
            baseWorldObject.Interactable.unitEnter.AddListener(UnitEnter);
            baseWorldObject.Interactable.unitLeave.AddListener(UnitLeave);
            baseWorldObject.mouseRightDown.AddListener(OnRightDown);
            baseWorldObject.mouseRightUp.AddListener(OnRightUp);
            baseWorldObject.mouseExit.AddListener(OnMouseExit);

            // Source precedence: a random startingUnits entry, then buildingData.startingUnit,
            // then GameData's default base unit; whichever is chosen is owned like the building,
            // hidden and flagged as the base defender.
            if (baseDefendingUnit == null)
            {
                // StartingUnit picks randomly on each read, so it is read once and the prefab and
                // the data passed to Init come from the same entry of startingUnits.
                UnitData startingUnit = StartingUnit;
                if (startingUnit != null)
                {
                    baseDefendingUnit = Instantiate(startingUnit.prefab, transform);
                    baseDefendingUnit.Init(startingUnit);
                }
                else if (buildingData != null && buildingData.startingUnit != null)
                {
                    baseDefendingUnit = Instantiate(buildingData.startingUnit.prefab, transform);
                    baseDefendingUnit.Init(buildingData.startingUnit);
                }
                else
                {
                    baseDefendingUnit = Instantiate(GameData.Instance.buildingBaseUnitPrefab, transform);
                    baseDefendingUnit.Init(GameData.Instance.buildingBaseUnitData);
                }
                
                baseDefendingUnit.BaseWorldObject.SilentSetOwnerOrNeutral(owner);
                baseDefendingUnit.SetActive(false);

                baseDefendingUnit.isBaseDefendingUnit = true;
            }
        }
        
        /// <summary>
        /// Holding the right button shows the map tooltip; releasing it or moving off hides it, and
        /// tooltipShowed ensures that OnMouseExit hides only a tooltip this building opened. Hidden
        /// buildings ignore all three.
        /// </summary>
        protected virtual void OnRightDown(Player player)
        {
            if (!this.BaseWorldObject.isHidden)
            {
                tooltipShowed = true;
                ToolTipManager.Instance.ShowBuildingOnMap(transform.position, this);
            }
        }

        protected virtual void OnRightUp(Player player)
        {
            if (!this.BaseWorldObject.isHidden)
            {
                tooltipShowed = false;
                ToolTipManager.Instance.Hide(true);
            }
        }

        protected virtual void OnMouseExit()
        {
            if (!this.BaseWorldObject.isHidden)
            {
                if (tooltipShowed)
                {
                    tooltipShowed = false;
                    ToolTipManager.Instance.Hide(true);
                }
            }
        }

        /// <summary>
        /// Clears the entrance whichever unit left.
        /// </summary>
        protected virtual void UnitLeave(Unit unit) { 
            EntranceUnit = null;
        }
        protected virtual void UnitEnter(Unit unit) { 
            EntranceUnit = unit;
        }

        protected virtual void OnClick(Unit source, bool isInRange)
        {
            // A click out of range still opens when canOpenIfNotInRange is set and the clicking
            // unit's owner is the building's owner, compared by GameObject instance ID.
            if (isInRange || (canOpenIfNotInRange && owner.gameObject.GetInstanceID() == source.BaseWorldObject.GetOwner().gameObject.GetInstanceID()))
                OpenOnClick(source);
        }

        protected virtual void OnClick(Player player)
        {
            // A visitor in range opens the building only while the world object has no guard; when
            // it is guarded, nothing opens. Without such a visitor, only the owning player can
            // open the view, with no unit.
            if (EntranceUnit != null && this.BaseWorldObject.Interactable.IsInRange(EntranceUnit))
            {
                if (this.BaseWorldObject.guardedBy == null)
                    OpenOnClick(entranceUnit);
            }
            else
            if (owner.gameObject.GetInstanceID() == player.gameObject.GetInstanceID())
                OpenOnClick(null);
        }

        /// <summary>
        /// Opens the building once a frame, so the two click events of one click visit it once.
        /// </summary>
        private void OpenOnClick(Unit unit)
        {
            if (clickOpenFrame == Time.frameCount)
                return;

            clickOpenFrame = Time.frameCount;
            Open(unit);
        }
        
        /// <summary>
        /// A null unit only shows the view, with no ownership change or event. For a unit, a living
        /// defender hostile to it means a battle, either after the confirmation view or at once;
        /// otherwise OpenBuilding runs.
        /// </summary>
        public virtual void Open(Unit unit)
        {
            if (unit == null)
            {
                MonoBehaviourSingleton<BuildingsViewsManager>.Instance.Open(this);
                return;
            }

            //OpenByUnit
            if (DefendingUnit != null && DefendingUnit.isAlive && unit.IsEnemyTo(baseWorldObject))
            {
                if (showStartBattleNotification)
                    MonoBehaviourSingleton<BuildingStartBattleView>.Instance.Open(startBattleMessage, unit, DefendingUnit,
                        () => { StartBattle(unit); }, BattleEnd, null);
                else
                    StartBattle(unit);
                return;
            }

            OpenBuilding(unit);
        }

        /// <summary>
        /// MEC coroutine for AI visits: the unit is stored as the entrance first, so that
        /// BattleEnd, which reads entranceUnit, opens the building for it after a win.
        /// </summary>
        public virtual IEnumerator<float> OpenBySi(Unit unit)
        {
            EntranceUnit = unit;
            
            //OpenByUnit
            if (DefendingUnit != null && DefendingUnit.isAlive && unit.IsEnemyTo(baseWorldObject))
            {
                yield return Timing.WaitUntilDone(StartBattleBySi(unit));
            }
            else
            {
                OpenBuilding(unit);
            }
        }
        
        public virtual void Close()
        {
        }

        public virtual void SetOwner(Player player)
        {
            // Subclasses that return false from CanSetOwner make this a no-op, so neither the
            // garrisons nor the building change hands.
            if (!CanSetOwner)
                return;

            if (baseWorldObject == null)
                baseWorldObject = GetComponent<BaseWorldObject>();

            // Both garrisons follow the new owner silently (they may be the same object), and the
            // world object's own owner is set last, through its non-silent SetOwner.
            if (baseDefendingUnit != null)
                baseDefendingUnit.BaseWorldObject.SilentSetOwnerOrNeutral(player);
            if (DefendingUnit != null)
                DefendingUnit.BaseWorldObject.SilentSetOwnerOrNeutral(player);

            baseWorldObject.SetOwner(player);
        }

        protected virtual void StartBattle(Unit attacker)
        {
            // Both sides are flagged as in battle before GameManager takes over; BattleEnd is
            // passed as the completion callback.
            attacker.inBattle = true;
            DefendingUnit.inBattle = true;
            MonoBehaviourSingleton<GameManager>.Instance.StartBattle(attacker, DefendingUnit, BattleEnd);
        }

        protected virtual IEnumerator<float> StartBattleBySi(Unit attacker)
        {
            var attackerOwner = attacker.Player;
            var defenderOwner = baseWorldObject.GetOwner();
            // An AI attacker against an AI, neutral or ownerless building fights a simulated
            // battle instead of a scene battle; the result is written back to the units, and
            // BattleEnd receives whether the attacker won.
            if (attackerOwner.playerData.isAi && (defenderOwner == null || defenderOwner.playerData.isAi || defenderOwner.playerData.isNeutral))
            {
                
                var battleResult = new BattleSimulationResult();
                yield return Timing.WaitUntilDone(MonoBehaviourSingleton<BattleSimulation>.Instance.SimulateFight(attacker, DefendingUnit, (Action<string>) null, battleResult));
                battleResult?.UpdateUnits();
                BattleEnd(battleResult.Attacker.Won);
                yield break;
            }
            
            attacker.inBattle = true;
            DefendingUnit.inBattle = true;
            MonoBehaviourSingleton<GameManager>.Instance.StartBattle(attacker, DefendingUnit, BattleEnd);

            // A battle that already ended synchronously skips the wait; otherwise the coroutine
            // resumes once the attacker leaves battle or is destroyed.
            if (attacker.inBattle)
                yield return Timing.WaitUntilFalse(() => attacker != null && attacker.inBattle);
        }
        
        private void BattleEnd(bool attackerWon)
        {
            // A defeat changes nothing; a win opens the building for whichever unit stands at the
            // entrance, not necessarily the attacker.
            if (attackerWon)
            {
                if (entranceUnit != null)
                    OpenBuilding(entranceUnit);
            }
        }

        /// <summary>
        /// Takes ownership for the unit's player (subject to CanSetOwner) and records the unit as
        /// the entrance only if it is in range. The view opens only for human players, while
        /// OnOpenDelegate fires for every call, including one with a null unit.
        /// </summary>
        protected virtual void OpenBuilding(Unit unit)
        {
            if (unit != null)
            {
                SetOwner(unit.Player);

                if (baseWorldObject.Interactable.IsInRange(unit))
                    EntranceUnit = unit;
            }

            if (unit != null && !unit.Player.playerData.isAi)
                MonoBehaviourSingleton<BuildingsViewsManager>.Instance.Open(this);

            OnOpenDelegate?.Invoke(unit, this);
        }

        public delegate void UnitLeaveDelegate(Unit unit);
        public delegate void UnitEnterDelegate(Unit unit);
        public delegate void OpenDelegate(Unit unit, Building building);
        public event UnitEnterDelegate OnUnitEnter;
        public event UnitLeaveDelegate OnUnitLeave;

        public event OpenDelegate OnOpenDelegate;
        protected abstract bool CanSetOwner { get; }

        public bool CanAddUnit()
        {
            // Reads the defendingUnit field, so a building held only by its base defender still
            // counts as having a free garrison slot.
            return defendingUnit == null || entranceUnit == null;
        }

        public void AddUnit(Unit unit)
        {
            // The entrance slot is filled first; the garrison slot is filled only if the entrance
            // is taken, and when both are taken the unit is dropped.
            if (entranceUnit == null)
            {
                EntranceUnit = unit;
                return;
            }

            if (defendingUnit == null)
            {
                unit.MoveCreaturesFrom(DefendingUnit, true, GetMinimumUnitsInDefending());
                DefendingUnit = unit;
            }
        }

        /// <summary>
        /// Returns 1 when the current defender has a hero, otherwise 0; callers pass it as the last
        /// argument to MoveCreaturesFrom and SwapUnitsWith.
        /// </summary>
        private int GetMinimumUnitsInDefending()
        {
            if (DefendingUnit.hero != null)
                return 1;
            return 0;
        }

        #region Animator

        [SerializeField]
        private float playActionRestTime;

        private float nextActionTime;

        private AnimatorOverrideController _animatorOverrideController;

        private void Update()
        {
            if (nextActionTime < Time.time)
            {
                this.PlayRandomActionAnimation();
                // The next action is scheduled after the rest time plus up to 0.25 s of jitter;
                // for example, with a rest time of 5 and an action at t=10, the next falls between
                // 15 and 15.25.
                nextActionTime = Time.time + playActionRestTime + Random.Range(0.0f, 0.25f);
            }
        }

        public void SetEmptyAnimation(bool isEmpty)
        {
            // A building whose animator SetAnimations disabled and nulled ignores this call.
            if (buildingData == null || _animator == null)
                return;

            _animator.SetBool(IsEmptyAnimationId, isEmpty);
        }

        public void SetDisappear()
        {
            if (buildingData == null || _animator == null)
                return;

            // The Disappear trigger fires and the building's GameObject is queued for destruction.
            _animator.SetTrigger(DisappearAnimationId);

            if (buildingData != null && buildingData.buildingAnimationsData != null &&
                buildingData.buildingAnimationsData.disappear != null)
            {
                UnityEngine.GameObject.Destroy(gameObject, buildingData.buildingAnimationsData.disappear.length);
            }

            UnityEngine.GameObject.Destroy(gameObject,0);
        }

        public void PlayRandomActionAnimation()
        {
            if (buildingData == null || _animator == null)
                return;

            var animationsData = this.buildingData.buildingAnimationsData;
            if (buildingData.buildingAnimationsData == null || animationsData.actionIdles == null ||
                animationsData.actionIdles.Count < 1 || _animatorOverrideController == null)
                return;
            
            // The integer Random.Range excludes its upper bound, so every clip in actionIdles can
            // be picked; the chosen clip is swapped into the ActionIdle override slot before the
            // trigger fires.
            var actionAnimation = animationsData.actionIdles[Random.Range(0, animationsData.actionIdles.Count)];
            _animatorOverrideController["ActionIdle"] = actionAnimation;
            _animator.SetTrigger(ActionAnimationId);
        }

        protected void SetAnimations()
        {
            if (buildingData == null) return;
            _animator = GetComponent<Animator>();
            var animationsData = this.buildingData.buildingAnimationsData;
            if (_animator != null && animationsData != null && animationsData.idle != null)
            {
                // Each building gets its own override controller wrapping the shared one, so clip
                // swaps stay local; the keys must match clip names in the base controller.
                _animatorOverrideController = new AnimatorOverrideController(_animator.runtimeAnimatorController);
                _animatorOverrideController["Idle"] = animationsData.idle;
                _animatorOverrideController["EmptyIdle"] = animationsData.emptyIdle;
                _animatorOverrideController["ActionIdle"] = animationsData.actionIdles.FirstOrDefault();
                _animatorOverrideController["Disappear"] = animationsData.disappear;
                _animator.runtimeAnimatorController = _animatorOverrideController;
            }
            else
            {
                // Without an idle clip, the animator is disabled and dropped so that the animation
                // methods return early, and the static emptySprite is shown instead.
                if (_animator != null)
                {
                    _animator.enabled = false;
                    _animator = null;
                }
                var ssRend = GetComponent<SpriteRenderer>();
                if (ssRend != null)
                    ssRend.sprite = buildingData.emptySprite;
                Debug.LogWarning("(" + buildingData.name + ") Building -> SetAnimations animator or creatureData is null.");
            }
        }

        #endregion

        public virtual string GetDescription()
        {
            // An owned, non-neutral building shows ownedByPlayerDescription when it is not blank;
            // otherwise it shows the data's description. Either text is translated.
            if (this.owner != null  && !owner.playerData.isNeutral 
                && !string.IsNullOrWhiteSpace(buildingData.ownedByPlayerDescription)
                && !string.IsNullOrWhiteSpace(buildingData.ownedByPlayerDescription))
            {
                return buildingData.ownedByPlayerDescription.Translate();
            }

            return buildingData.GetDescription().Translate();
        }
        
        public void SwapHeroes()
        {
            // With no visitor, the garrison slot is emptied and its unit moved out to the entrance.
            if (EntranceUnit == null)
            {
                Unit unit = defendingUnit;
                DefendingUnit = EntranceUnit;
                EntranceUnit = unit;
                return;
            }

            // An empty hero-less garrison, such as a bare base defender, is replaced by the
            // visitor, and the entrance is cleared first so that the leave event fires before the
            // add.
            if (DefendingUnit.hero == null && DefendingUnit.creatures.Count(x => x != null) == 0)
            {
                Unit unit = EntranceUnit;
                EntranceUnit = null;
                DefendingUnit = unit;
                return;
            }

            // A hero-less garrison whose stacks fit the visitor's free slots is absorbed into the
            // visitor, which then becomes the garrison; for example, 7 slots with 4 filled leaves
            // 3 free, so a garrison of 3 stacks fits.
            if (EntranceUnit != null && DefendingUnit.hero == null &&
                DefendingUnit.creatures.Count(x => x != null) <= EntranceUnit.creatures.Length - EntranceUnit.creatures.Count(x => x != null))
            {
                EntranceUnit.MoveCreaturesFrom(DefendingUnit, true, 0);
                Unit unit = EntranceUnit;
                EntranceUnit = null;
                DefendingUnit = unit;
                return;
            }

            // Two heroes trade places, and then one creature stack is moved back across, the
            // visitor keeping its last one.
            if (DefendingUnit.hero != null && EntranceUnit != null)
            {
                Unit previousDefendingUnit = DefendingUnit;
                DefendingUnit = EntranceUnit;
                EntranceUnit = previousDefendingUnit;
                EntranceUnit.SwapUnitsWith(DefendingUnit, 1, 1);
            }
        }

        public void SwapCreaturesUnits()
        {
            // A hero garrison and the visitor trade slots; if the unit moved out has no living
            // creatures, SwapUnitsWith runs with the new defender's living stack count minus one,
            // so 3 living stacks give 2.
            if (DefendingUnit.hero != null)
            {
                Unit previousDefendingUnit = DefendingUnit;
                DefendingUnit = EntranceUnit;
                EntranceUnit = previousDefendingUnit;
                if (EntranceUnit.creatures.All(x => x == null || !x.IsAlive))
                {
                    DefendingUnit.SwapUnitsWith(EntranceUnit, DefendingUnit.creatures.Count(x => x != null && x.IsAlive) - 1, 1);
                }
            }
            else if (EntranceUnit != null)
            {
                if (DefendingUnit.hero == null)
                {
                    // For a hero-less garrison: an empty one gives way to the visitor; otherwise
                    // the visitor pulls creatures from it, taking the slot if that empties it, and
                    // if not the two exchange through SwapUnitsWith.
                    if (DefendingUnit.creatures.Count(x => x != null) == 0)
                    {
                        DefendingUnit = EntranceUnit;
                        EntranceUnit = null;
                        return;
                    }
                    EntranceUnit.MoveCreaturesFrom(DefendingUnit, false, GetMinimumUnitsInDefending());
                    if (DefendingUnit.creatures.Count(x => x != null) == 0)
                    {
                        DefendingUnit = EntranceUnit;
                        EntranceUnit = null;
                        return;
                    }
                    DefendingUnit.SwapUnitsWith(EntranceUnit, GetMinimumUnitsInDefending(), 1);
                    return;
                }
                DefendingUnit.SwapUnitsWith(EntranceUnit, GetMinimumUnitsInDefending(), 1);
            }
        }

        /// <summary>
        /// The given unit pulls creatures out of the garrison, which may be the base defender.
        /// </summary>
        public void TakeUnits(Unit unit)
        {
            if (this.DefendingUnit != null && this.DefendingUnit.creatures != null)
                unit.MoveCreaturesFrom(this.DefendingUnit, false, GetMinimumUnitsInDefending());
        }
        
        public void MoveUintsToEntranceUnit()
        {
            // The visitor pulls creatures out of the garrison, using the hero-based value from
            // GetMinimumUnitsInDefending.
            if (this.entranceUnit != null && this.entranceUnit.creatures != null)
                this.entranceUnit.MoveCreaturesFrom(this.DefendingUnit, false, GetMinimumUnitsInDefending());
        }

        public void MoveUintsToDefendingUnit()
        {
            // The garrison pulls creatures from the visitor, with 1 as the last argument.
            if (this.DefendingUnit != null && this.DefendingUnit.creatures != null)
                this.DefendingUnit.MoveCreaturesFrom(this.entranceUnit, false, 1);
        }
    }
}
