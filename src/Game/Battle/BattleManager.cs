/*
 * Runs one turn-based battle between two world units on a hex battlefield, and swaps the scene's
 * camera, UI and audio over to the battle while this component is enabled. InitBattle places both
 * sides' heroes and creatures, builds Queue sorted by Priority with random tie-breaks, and after
 * the load delays starts the first turn through SetCurrent. Queue holds every unit still in the
 * battle, while CurrentQueue holds those yet to act this round; SetCurrent pops the next unit and
 * refills CurrentQueue from Queue when it runs dry. FixedUpdate ends the battle once either side
 * is no longer alive, EndBattle shows the result, and AfterBattleEnd later reports the outcome to
 * the callback given to InitBattle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.UI;
using Game.HexGrids;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using MEC;
using Music;
using SI;
using Steamworks.NET;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.World.BuildingsViews;
using UnityEngine;
using Game.Biomes;
    using Game.World.Items.Artifacts;
using Utils;

namespace Game.Battle
{
    public class BattleManager : MonoBehaviourSingleton<BattleManager>
    {
        /// <summary>
        /// Set to Battle by InitBattle and to EndBattle when an outcome is fixed; EndTurn,
        /// SetCurrent and the parameterless EndBattle stop acting once it is EndBattle.
        /// </summary>
        public BattleManagerState battleManagerState;
        [NonSerialized] public readonly BattleLog BattleLog = new BattleLog();

        /// <summary>
        /// Units still to act this round, in order. SetCurrent takes from the front, Wait appends
        /// to the back, and at each round start it becomes a fresh copy of Queue.
        /// </summary>
        [NonSerialized] public List<BattleUnit> CurrentQueue = new List<BattleUnit>();

        /// <summary>
        /// Every unit in the battle in turn order. Dead creatures leave it through CreatureOnDeath,
        /// and spawned ones are appended by SpawnCreature.
        /// </summary>
        [NonSerialized] public List<BattleUnit> Queue = new List<BattleUnit>();

        /// <summary>
        /// Unit whose turn it is; null before the first turn and after SetCurrent finds Queue empty
        /// or the battle ended.
        /// </summary>
        public BattleUnit current;
        [HideInInspector] public Unit attacker;
        [HideInInspector] public Unit defender;
        public Battlefield battlefield;

        [HideInInspector] public Camera battleCamera;

        public float fightLoadTime = 1f;
        [HideInInspector] public Game.Battle.UI.BattleUI battleUi;

        [HideInInspector] public BuildingsViewsManager buildingsViewsManager;
        private BattleFeedbackView _battleFeedbackView;

        [SerializeField]
        private float loadTime = 2;
        [SerializeField]
        private float afterLoadDelay = 2;

        private InstanceAudioMixer _instanceAudioMixer;
        /// <summary>
        /// Callback stored by InitBattle; AfterBattleEnd invokes it with !_attackerLost.
        /// </summary>
        private OnBattleEndDelegate _battleEnd;

        private bool _attackerLost;
        /// <summary>
        /// Whether hex outlines show by default; flipped by ShowDefaultShowGrid and applied by
        /// SetDefaultGrid.
        /// </summary>
        public bool defaultShowGrid;

        /// <summary>
        /// Looks up the scene object named "BattleCamera" on first access and caches it in
        /// battleCamera.
        /// </summary>
        public Camera BattleCamera
        {
            get
            {
                if (battleCamera == null)
                {
                    battleCamera = ObjectFinder
                        .FindObjectInScene("BattleCamera")
                        .GetComponent<Camera>();
                }

                return battleCamera;
            }
        }

        public event QueueChangeDelegate OnQueueChange;

        /// <summary>
        /// Set to 1 by InitBattle and increased by SetCurrent each time a round's CurrentQueue is
        /// exhausted.
        /// </summary>
        public int Round { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            _battleFeedbackView = BattleFeedbackView.Instance;

            // The camera is found here and hidden so it stays off until OnEnable turns the battle
            // view on; the battle UI is hidden the same way below.
            if (battleCamera == null)
            {
                battleCamera = ObjectFinder
                    .FindObjectInScene("BattleCamera")
                    .GetComponent<Camera>();

                if (battleCamera != null)
                {
                    battleCamera.gameObject.SetActive(false);
                }
            }
            buildingsViewsManager = MonoBehaviourSingleton<BuildingsViewsManager>.Instance;
            battleUi = MonoBehaviourSingleton<Game.Battle.UI.BattleUI>.Instance;
            battleUi.gameObject.SetActive(false);

            _instanceAudioMixer = GetComponent<InstanceAudioMixer>();
        }

        private void Start()
        {
            SetDefaultGrid();
        }

        /// <summary>
        /// Relies on Awake having filled buildingsViewsManager and battleUi; hides the world
        /// building views and makes the battle camera, UI and audio mixer current.
        /// </summary>
        private void OnEnable()
        {
            if (battleCamera == null)
            {
                battleCamera = ObjectFinder
                    .FindObjectInScene("BattleCamera")
                    .GetComponent<Camera>();

                if (battleCamera != null)
                {
                    battleCamera.gameObject.SetActive(true);
                }
            }

            buildingsViewsManager.gameObject.SetActive(false);
            battleUi.gameObject.SetActive(true);
            battleCamera.gameObject.SetActive(true);

            Camera.SetupCurrent(battleCamera);
            GameManager.Instance.CurrentCamera = battleCamera;

            GameAudioMixer.Instance.SetCurrent(_instanceAudioMixer);
        }

        /// <summary>
        /// Reverses OnEnable and also ends the battle for both units and the battlefield; clearing
        /// attacker and defender keeps FixedUpdate from triggering EndBattle afterwards.
        /// </summary>
        private void OnDisable()
        {
            if (attacker != null)
            {
                attacker.DeactivateUnits();
                attacker.EndBattle();
                attacker = null;
            }

            if (defender != null)
            {
                defender.DeactivateUnits();
                defender.EndBattle();
                defender = null;
            }

            if (CombatLogView.Instance != null)
            {
                CombatLogView.Instance.Clear();
            }

            if (battlefield != null)
            {
                battlefield.EndBattle();
            }

            buildingsViewsManager.gameObject.SetActive(true);
            if (battleUi != null && battleUi.gameObject != null)
            {
                battleUi.gameObject.SetActive(false);
            }

            if (battleCamera != null && battleCamera.gameObject != null)
            {
                battleCamera.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets up a new battle; battleEnd is later called with true when the attacker won.
        /// </summary>
        public void InitBattle(Unit attackerUnit, Unit defenderUnit, OnBattleEndDelegate battleEnd)
        {
            battleManagerState = BattleManagerState.Battle;
            _battleEnd = battleEnd;

            BattleUnitSi.Instance.playerUnitsAreAlsoSi = false;

            // Every hex is reset to walkable so no occupancy from an earlier battle blocks the
            // placement in InitUnit.
            foreach (var hexNode in battlefield.hexGrid.hexes.Values)
            {
                hexNode.isWalkable = true;
            }

            // The biome comes from the defender's world position.
            battlefield.StartBattle(
                BiomeManager.Instance.GetBiome(defenderUnit.transform.position),
                defenderUnit.transform.position
            );

            Queue.Clear();
            attacker = attackerUnit;
            defender = defenderUnit;
            attacker.StartBattle();
            defender.StartBattle();

            var attackerPos = battlefield.attackerHeroTransform.position;
            var defenderPos = battlefield.defenderHeroTransform.position;

            // 1 when the opponent's hero spot lies at greater x, otherwise 0; e.g. attacker at x =
            // -5 and defender at x = 5 gives attacker 1 and defender 0, and equal x gives 0 to
            // both.
            var attackerLookAt = defenderPos.x - attackerPos.x > 0 ? 1f : 0f;
            var defenderLookAt = attackerPos.x - defenderPos.x > 0 ? 1f : 0f;


            InitUnit(
                attackerUnit,
                battlefield.attackerNodes,
                battlefield.attackerNodes2Hex,
                battlefield.attackerHeroTransform,
                battlefield.attackerHeroTransform2,
                attackerLookAt
            );
            InitUnit(
                defenderUnit,
                battlefield.defenderNodes,
                battlefield.defenderNodes2Hex,
                battlefield.defenderHeroTransform,
                battlefield.defenderHeroTransform2,
                defenderLookAt
            );

            // Priority descending, ties broken by a random key, so equal-priority units get a new
            // order each battle; e.g. priorities 5, 3, 5 give both 5s first in random order, then
            // the 3.
            Queue = Queue
                .OrderByDescending(x => x.Priority)
                .ThenBy(x => UnityEngine.Random.Range(0f, 1f))
                .ToList();

            // A copy, so removing units during the first round leaves Queue intact.
            CurrentQueue = Queue.ToList();
            OnQueueChange?.Invoke(current, CurrentQueue, Queue);

            // The coroutine starts with a wait, so Round is already 1 when SetCurrent first runs.
            Timing.RunCoroutine(SetFirstBattleUnit());

            Round = 1;
        }

        /// <summary>
        /// Entry point for a player's request: ignored when there is no current unit or it belongs
        /// to an AI player; null skips the identity check in _EndTurn.
        /// </summary>
        public void EndTurn()
        {
            if (current == null || current.Player.playerData.isAi)
            {
                return;
            }
            EndTurn(null);
        }
        
        /// <summary>
        /// Ignored once the battle has ended; the checks and the turn switch happen in _EndTurn.
        /// </summary>
        public void EndTurn(BattleUnit unit)
        {
            if (battleManagerState == BattleManagerState.EndBattle)
            {
                return;
            }
            Timing.RunCoroutine(_EndTurn(unit));
        }
        
        /// <summary>
        /// Gives up unless there is a current unit, a given unit is that same unit (compared by
        /// GameObject instance id), CanEndTurn allows it and current.EndTurn returns true; only
        /// then OnTurnEnd fires and the next unit is chosen.
        /// </summary>
        private IEnumerator<float> _EndTurn(BattleUnit unit)
        {
            if (current == null) yield break;
            if (unit != null && current.gameObject.GetInstanceID() != unit.gameObject.GetInstanceID()) yield break;
            if (CanEndTurn() == false) yield break;
            if (current != null && current.EndTurn() == false) yield break;

            OnTurnEnd?.Invoke();
            SetCurrent();
        }

        /// <summary>
        /// Moves the current unit to the back of this round's order; refused when no other unit is
        /// left in the round or the unit cannot wait. E.g. CurrentQueue [B, C] with A current
        /// becomes [B, C, A] and B takes the turn.
        /// </summary>
        public void Wait()
        {
            if (current == null || CurrentQueue.Any() == false || !current.canWait)
            {
                return;
            }

            current.Wait();
            CurrentQueue.Add(current);
            SetCurrent();
        }

        public event RoundEndDelegate OnRoundEnd;
        public event TurnEndDelegate OnTurnEnd;

        private void SetCurrent()
        {
            // With an empty Queue or a finished battle no unit gets a turn.
            if (Queue.Count == 0 || battleManagerState == BattleManagerState.EndBattle)
            {
                current = null;
                return;
            }


            // An empty round list starts a new round: e.g. after the last turn of round 1, Round
            // becomes 2, OnRoundEnd(2) fires and CurrentQueue is refilled from Queue.
            if (CurrentQueue.Any() == false)
            {
                Round++;
                OnRoundEnd?.Invoke(Round);
                CurrentQueue = Queue.ToList();
            }

            // The front unit is taken out of the round list, so each unit acts once per round
            // unless Wait re-adds it.
            current = CurrentQueue.FirstOrDefault();
            CurrentQueue.Remove(current);

            OnQueueChange?.Invoke(current, CurrentQueue, Queue);

            current.StartTurn();
        }

        /// <summary>
        /// True when nobody is acting; otherwise the current unit decides.
        /// </summary>
        public bool CanEndTurn()
        {
            return current == null || current.CanEndTurn();
        }
        
        /// <summary>
        /// Adds the side's hero and creatures to Queue and places the creatures on start hexes; the
        /// units are only activated later by the staggered coroutines.
        /// </summary>
        private void InitUnit(
            Unit unit,
            IReadOnlyCollection<HexNode> startNodes,
            IReadOnlyCollection<HexNode> startNodes2Hex,
            Transform heroTransform1,
            Transform heroTransform2,
            float lookAt
        )
        {
            if (unit.hero != null)
            {
                Queue.Add(unit.hero);
                var heroTransform = unit.hero.heroData.useBattleTransform2
                    ? heroTransform2
                    : heroTransform1;
                Timing.RunCoroutine(SetHero(unit.hero, heroTransform, lookAt));
            }

            // Creatures enter Queue in slot order with empty slots skipped; InitBattle sorts Queue
            // afterwards.
            Queue.AddRange(unit.creatures.Where(x => x != null));
            var count = 0;

            var bannedNodes = new List<HexNode>();
            // Larger creatures are placed first, so they claim the 2-hex start nodes before small
            // ones.
            foreach (var creature in unit.creatures
                         .Where(x => x != null)
                         .OrderByDescending(x => x.creatureData.size))
            {
                // Candidates are the 2-hex nodes for size above 1, else the normal nodes, sorted
                // top-down by y; count skips one node per creature already placed, and a node must
                // be walkable and lie more than Epsilon below every banned node. If none
                // qualifies, SetStartHex receives null.
                var startNode = (creature.creatureData.size > 1
                    ? startNodes2Hex
                    : startNodes)
                    .OrderByDescending(x => x.transform.position.y)
                    .Skip(count)
                    .FirstOrDefault(x => x.isWalkable
                                         && bannedNodes.All(z => z.transform.position.y - x.transform.position.y >
                                                                 Mathf.Epsilon));

                creature.LookAt(lookAt);
                // The nodes returned by SetStartHex constrain the picks for later creatures
                // through bannedNodes.
                var banned = creature.SetStartHex(startNode);
                if (banned != null)
                {
                    bannedNodes.AddRange(banned.Where(x => x != null));
                }

                count++;
                Timing.RunCoroutine(SetCreature(creature, lookAt));
            }
        }

        /// <summary>
        /// Random delay in [0, loadTime] so heroes appear at staggered times.
        /// </summary>
        private IEnumerator<float> SetHero(Hero hero, Transform heroTransform, float lookAt)
        {
            yield return Timing.WaitForSeconds(UnityEngine.Random.Range(0f, loadTime));

            hero.gameObject.SetActive(true);
            hero.StartBattle(heroTransform, lookAt);
        }

        /// <summary>
        /// Same random delay as SetHero; subscribing to OnDeath here makes dead creatures leave
        /// both lists.
        /// </summary>
        private IEnumerator<float> SetCreature(Creature creature, float lookAt)
        {
            yield return Timing.WaitForSeconds(UnityEngine.Random.Range(0f, loadTime));

            creature.gameObject.SetActive(true);
            creature.StartBattle();
            creature.LookAt(lookAt);
            creature.OnDeath += CreatureOnDeath;
        }

        /// <summary>
        /// Adds a creature mid-battle at once, with no delay; appended to CurrentQueue, it acts at
        /// the end of the current round.
        /// </summary>
        public void SpawnCreature(Creature creature, HexNode hexNode, float lookAt)
        {
            creature.gameObject.SetActive(true);
            creature.SetStartHex(hexNode);
            creature.StartBattle();
            creature.LookAt(lookAt);
            creature.OnDeath += CreatureOnDeath;
            Queue.Add(creature);
            CurrentQueue?.Add(creature);
            OnQueueChange?.Invoke(current, CurrentQueue, Queue);
        }

        /// <summary>
        /// Each SetHero and SetCreature waits at most loadTime, so waiting loadTime + 0.1 then
        /// afterLoadDelay + 0.1 (4.2 s with 2 and 2) lets every unit activate before positions are
        /// fixed and the first turn starts.
        /// </summary>
        private IEnumerator<float> SetFirstBattleUnit()
        {
            yield return Timing.WaitForSeconds(loadTime + .1f);
            yield return Timing.WaitForSeconds(afterLoadDelay + .1f);
            foreach (var battleUnit in Queue)
            {
                battleUnit.FixPosition();
            }

            SetCurrent();
        }

        /// <summary>
        /// Drops the dead unit from both lists and republishes them to queue listeners.
        /// </summary>
        private void CreatureOnDeath(BattleUnit battleUnit)
        {
            CurrentQueue.Remove(battleUnit);
            Queue.Remove(battleUnit);
            OnQueueChange?.Invoke(current, CurrentQueue, Queue);
        }
        
        /// <summary>
        /// Polls every physics step; the state check in EndBattle makes repeated calls do nothing.
        /// </summary>
        private void FixedUpdate()
        {
            if ((attacker != null && !attacker.isAlive) ||
                (defender != null && !defender.isAlive))
            {
                EndBattle();
            }
        }
        public delegate void OnEndBattleDelegate();
        public event OnEndBattleDelegate OnEndBattle;

        /// <summary>
        /// Runs once per battle; the winner is decided by attackerLost alone, so if both sides died
        /// the attacker counts as the loser.
        /// </summary>
        private void EndBattle()
        {
            if (battleManagerState == BattleManagerState.EndBattle)
            {
                return;
            }

            battleManagerState = BattleManagerState.EndBattle;
            var attackerLost = !attacker.isAlive;
            var defenderLost = !defender.isAlive;
            _attackerLost = attackerLost;
            EndBattle(attackerLost, defenderLost);
        }

        /// <summary>
        /// Reports true to the InitBattle callback when the attacker won.
        /// </summary>
        public void AfterBattleEnd()
        {
            _battleEnd?.Invoke(!_attackerLost);
        }

        /// <summary>
        /// In human-versus-AI battles the human side loses; e.g. human attacker against AI defender
        /// gives EndBattle(true, false). Otherwise the side whose player owns the current unit
        /// loses, compared by GameObject instance id.
        /// </summary>
        public void Surrender()
        {
            var attackerPlayer = attacker.Player;
            var defenderPlayer = defender.Player;

            if (!attackerPlayer.playerData.isAi &&
                defenderPlayer.playerData.isAi)
            {
                EndBattle(true, false);
                return;
            }

            if (attackerPlayer.playerData.isAi &&
                !defenderPlayer.playerData.isAi)
            {
                EndBattle(false, true);
                return;
            }

            if (attackerPlayer.gameObject.GetInstanceID() == current.Player.gameObject.GetInstanceID())
            {
                EndBattle(true, false);
            }
            else
            {
                EndBattle(false, true);
            }
        }

        /// <summary>
        /// Queues are emptied before OnEndBattle fires, so listeners already see empty lists.
        /// </summary>
        public void EndBattle(bool attackerLost, bool defenderLost)
        {
            battleManagerState = BattleManagerState.EndBattle;
            _attackerLost = attackerLost;
            CurrentQueue.Clear();
            Queue.Clear();
            OnEndBattle?.Invoke();
            // Zeroing the loser's counts makes BattleResult record its full starting count as
            // lost.
            RemoveAllUnitsInLooser(attackerLost ? attacker : defender);

            // Surviving creatures on both sides are deactivated and unhighlighted so they no
            // longer take input.
            for (var i = 0; i < attacker.creatures.Length; i++)
            {
                var creature = attacker.creatures[i];
                if (creature != null)
                {
                    if (creature.IsAlive)
                    {
                        creature.isActive = false;
                        creature.Higlight(false);
                    }
                }
            }

            for (var i = 0; i < defender.creatures.Length; i++)
            {
                var creature = defender.creatures[i];
                if (creature != null) 
                {
                    if (creature.IsAlive)
                    {
                        creature.isActive = false;
                        creature.Higlight(false);
                        
                    }
                }
            }

            // Built after the loser's counts were zeroed; attackerWon is !attackerLost.
            var battleResult = new BattleResult();
            battleResult.Init(attacker, defender, !attackerLost);

            _instanceAudioMixer.Stop();
            // battlefield.OnCloseBattleFeedBack runs when the feedback view is closed.
            _battleFeedbackView.Show(battleResult, battlefield.OnCloseBattleFeedBack);
            battlefield.EndBattle();
        }

        /// <summary>
        /// Ends the battle with no feedback view: closes the battlefield directly, ends both units,
        /// destroys their dead creatures and empties those slots, then hands back to GameManager.
        /// </summary>
        public void EndBattleDraw()
        {
            // A draw is no win for the attacker.
            _attackerLost = true;
            CurrentQueue.Clear();
            Queue.Clear();
            OnEndBattle?.Invoke();

            
            for (var i = 0; i < attacker.creatures.Length; i++)
            {
                var creature = attacker.creatures[i];
                if (creature != null)
                {
                    if (creature.IsAlive)
                    {
                        creature.isActive = false;
                        creature.Higlight(false);
                    }
                }
            }

            for (var i = 0; i < defender.creatures.Length; i++)
            {
                var creature = defender.creatures[i];
                if (creature != null) 
                {
                    if (creature.IsAlive)
                    {
                        creature.isActive = false;
                        creature.Higlight(false);
                        
                    }
                }
            }

            battlefield.EndBattle();

            battlefield.OnCloseBattleFeedBack();

            attacker.EndBattle();
            for (var i = 0; i < attacker.creatures.Length; i++)
            {
                var creature = attacker.creatures[i];
                if (creature == null)
                {
                    continue;
                }
                if (!creature.IsAlive)
                {
                    DestroyImmediate(creature.gameObject);
                    attacker.creatures[i] = null;
                }
            }

            defender.EndBattle();
            for (var i = 0; i < defender.creatures.Length; i++)
            {
                var creature = defender.creatures[i];
                if (creature == null)
                {
                    continue;
                }
                if (!creature.IsAlive)
                {
                    DestroyImmediate(creature.gameObject);
                    defender.creatures[i] = null;
                }
            }

            GameManager.Instance.EndBattle();
        }

        /// <summary>
        /// A null unit leaves everything unchanged.
        /// </summary>
        private void RemoveAllUnitsInLooser(Unit unit)
        {
            if (unit == null)
            {
                return;
            }

            foreach (var creature in unit.creatures.Where(x => x != null))
            {
                creature.count = 0;
            }
        }

        public void ShowDefaultShowGrid()
        {
            defaultShowGrid = !defaultShowGrid;
            SetDefaultGrid();
        }

        /// <summary>
        /// Hidden: every outline alpha goes to 0. Shown: only outlines at zero get their own
        /// outlineAlpha back, others keep their alpha. Start applies this once.
        /// </summary>
        public void SetDefaultGrid()
        {
            if (!defaultShowGrid)
            {
                foreach (var hex in battlefield.hexGrid.hexes)
                {
                    if (hex.Value.outlineColor.a > 0f)
                    {
                        hex.Value.outlineColor.a = 0f;
                    }

                    hex.Value.UpdateOutlineColor();
                }
            }
            else
            {
                foreach (var hex in battlefield.hexGrid.hexes)
                {
                    if (Math.Abs(hex.Value.outlineColor.a) < Single.Epsilon)
                    {
                        hex.Value.outlineColor.a = hex.Value.outlineAlpha;
                    }

                    hex.Value.UpdateOutlineColor();
                }
            }
        }

        /// <summary>
        /// Flips each hex's outline on its own, so mixed states stay mixed; defaultShowGrid is not
        /// changed.
        /// </summary>
        public void ChangeGridOpacity()
        {
            foreach (var hex in battlefield.hexGrid.hexes)
            {
                if (hex.Value.outlineColor.a > 0f)
                {
                    hex.Value.outlineColor.a = 0f;
                }
                else
                {
                    hex.Value.outlineColor.a = hex.Value.outlineAlpha;
                }

                hex.Value.UpdateOutlineColor();
            }
        }


        /// <summary>
        /// Receives the live lists, not copies, so listeners see later changes too.
        /// </summary>
        public delegate void QueueChangeDelegate(
            BattleUnit current,
            List<BattleUnit> currentQueue,
            List<BattleUnit> queue
        );

        public delegate void RoundEndDelegate(int round);

        public delegate void TurnEndDelegate();
    }
}
