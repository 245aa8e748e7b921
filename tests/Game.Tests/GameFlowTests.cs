/*
 * Drives the World scene end to end through the engine loop. Each test either loads the host's
 * scene and hands a seat to a person before the first frame, or starts the level from the menu's
 * loading screen with its own seats, then runs frames. It then acts as a player would, clicking
 * world positions through FlowScene, or it calls the turn and game managers directly. The tests
 * share state only through the engine's static singletons (GameManager, TurnManager, WorldManager,
 * BattleManager and the views), which EngineTest resets before each test. Seats must be changed
 * before the first frame runs, since that frame starts the first turn. Most tests end by asserting
 * that nothing was logged to Console.Error.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Pathfinding;
using Game.World.Buildings.Castles;
using Game.World.GameObjectStatistics;
using Game.World.Interactables;
using Game.World.Items.Artifacts;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Modifiers.Player;
using Game.World.Players;
using Game.World.Players.LoseConditions;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.Inventories.Artifacts;
using Game.World.Players.Units.PathFinders;
using GameSelection;
using UI.WinLoseViews;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Game flow on the World scene: starting a level (from the menu or a save), ending turns and
    /// the calendar, winning, losing, leaving, and a person's hero walking, visiting and picking up.
    /// Every test fails on an exception logged by a message or coroutine.
    /// </summary>
    public class GameFlowTests : EngineTest
    {
        /// <summary>
        /// Builds a seat from the named "Start army" and "Start castle" data; a disabled seat is
        /// dropped when the level starts, as the first test checks.
        /// </summary>
        private static PlayerData Seat(string name, bool isAi, Fraction fraction, bool disabled = false)
        {
            return new PlayerData
            {
                name = name, isAi = isAi, fraction = fraction, disabled = disabled,
                startingUnit = TestWorld.Data<UnitData>("Start army"),
                startCastleData = TestWorld.Data<CastleData>("Start castle"),
            };
        }

        /// <summary>Starts the World scene from the menu's loading screen with these seats; the level, once the scene woke.</summary>
        private static LevelData StartFromMenu(DifficultyData difficulty, params PlayerData[] seats)
        {
            // The level handed to the loading screen; the first test checks that GameManager ends
            // up holding this same instance.
            var level = TestWorld.Data<LevelData>("Level");
            // Turned off so that a start with a single remaining seat, as in the first test,
            // leaves the state at World instead of ending the game.
            level.endGameIfOtherPlayersLost = false;
            // Registered first so that the loading screen can load the World scene by name.
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            // Difficulty may be null, as most callers pass it; the seats go in as a list in seat
            // order, so seats[0] becomes players[0].
            MenuSetup.LoadingScreen().Load(WorldScene.Name, seats.ToList(), difficulty, level);
            // Loading runs over frames, and GameManager.Instance being set marks the scene as
            // woken; the assertion fails if this takes more than 100 frames.
            Assert.True(RunUntil(() => GameManager.Instance != null, 100));
            return level;
        }

        [Fact]
        public void StartLevel_FromTheMenu_PersonTakesTheFirstTurnWithTheChosenArmyAndDisabledSeatsGo()
        {
            var world = new TestWorld();
            PlayerData seat = Seat("Pat", false, Fraction.Poland);
            seat.startingUnit.hero = world.HeroData("Jan");
            // Only slot 0 is filled, so the hero's seven creature slots later read 7 followed by
            // six zeros.
            seat.startingUnit.creatures[0] = new CreatureCount { creatureData = world.CreatureData("Pikeman"), count = 7 };
            // The second seat is disabled, so it should vanish while its castle stays on the map.
            LevelData level = StartFromMenu(null, seat, Seat("Off", true, Fraction.USA, true));
            // Read before the first frame, so the assertions below also show that the same Player
            // object survives the start of the first turn.
            Player pat = GameManager.Instance.players[0];

            // The first frame starts the first turn.
            EngineLoop.RunFrame();

            Assert.Same(level, GameManager.Instance.levelData);
            // The disabled seat is gone from players, and the next line checks its object is gone
            // from the scene too.
            Assert.Equal(new[] { pat }, GameManager.Instance.players);
            Assert.Null(GameObject.Find("USA"));
            Assert.Equal("Pat", pat.playerData.name);
            Assert.Equal("Jan", FlowScene.Hero(pat).hero.heroData.heroName);
            Assert.Equal(new[] { 7, 0, 0, 0, 0, 0, 0 }, TestWorld.Counts(FlowScene.Hero(pat)));
            // The closed seat's castle stays on the map, neutral.
            Assert.Equal("Boston", TestWorld.CastleOf(GameManager.Instance.neutralPlayer).buildingName);
            Assert.Same(pat, TurnManager.Instance.GetCurrentPlayer());
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.True(WorldManager.Instance.enabled && WorldManager.Instance.playerUnitHandler.enabled);
            // The camera is on the person's hero (castles join their owner in their own Start).
            Vector2 camera = WorldManager.Instance.WorldCamera.transform.position;
            // Either position passes, because which of them the camera ends on depends on whether
            // the castles joined their owner yet.
            Assert.Contains(camera, new[] { (Vector2)FlowScene.Hero(pat).transform.position, (Vector2)pat.castles.Single().transform.position });
            // Fifty more frames with only one seat left and the state still World; this rests on
            // endGameIfOtherPlayersLost being off.
            EngineLoop.RunFrames(50);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void StartLevel_WithADifficulty_SeatsGetItsGoldAndTheNeutralsItsGrowth()
        {
            var difficulty = TestWorld.Data<DifficultyData>("Hard");
            var gold = TestWorld.Data<ResourceData>("Gold");
            // Marked as Gold so that GoldOf finds it under the Gold key of each player's resource
            // inventory.
            gold.resourceType = ResourceType.Gold;
            difficulty.resourcesForPlayer.Add(new ResourceValue(400, gold));
            // A fresh list, so the Assert.Same below proves the neutral player's growth modifier
            // holds this very list.
            difficulty.unitGrowthModifierValues = new List<UnitGrowthModifierValue>();

            StartFromMenu(difficulty, Seat("Pat", false, Fraction.Poland), Seat("Sam", true, Fraction.USA));
            EngineLoop.RunFrame();

            // Both seats get the 400 gold, the AI seat as well as the person's.
            Assert.Equal(new[] { 400f, 400f }, GameManager.Instance.players.Select(GoldOf));
            Assert.Same(difficulty.unitGrowthModifierValues, GameManager.Instance.neutralPlayer.PlayerModifiersContainer.modifiers.OfType<UnitGrowthPlayerModifier>().Single().unitGrowthModifierValues);
            Assert.Equal("Pat", TurnManager.Instance.GetCurrentPlayer().playerData.name);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MoveHero_ClickPlansThePathAndClickingItsEndWalksIt()
        {
            LoadWorldScene();
            // Made a person before the first frame, so the first turn starts with a human seat.
            Player person = FlowScene.Human("Poland");
            Unit hero = FlowScene.Hero(person);
            EngineLoop.RunFrame();
            TurnBasedNavAgent agent = hero.turnBasedNavAgent;
            Vector3 start = hero.transform.position;
            Vector3 target = start + new Vector3(-3, 3, 0);

            // The first click only plans the path; the hero has to stay where he is.
            PathEndIndicator end = FlowScene.PlanPath(hero, target);
            Assert.Equal((Vector2)target, (Vector2)end.transform.position);
            Assert.Equal(start, hero.transform.position);

            // A second click on the marker's spot walks the planned path.
            FlowScene.Click(target);
            var frames = 0;
            // The frames++ >= 0 part is always true and only counts evaluations, roughly one per
            // frame run. Requiring a changed position keeps the check from passing before the walk
            // has begun.
            Assert.True(RunUntil(() => frames++ >= 0 && !agent.IsMoving && hero.transform.position != start, 500));
            Assert.Equal((Vector2)target, (Vector2)hero.transform.position);
            // In the person's sight each cell (a point each) is walked over several frames, not hopped in one.
            float cells = agent.GetMovementPoints() - agent.GetMovementPointsLeft();
            // Worked example: if three points are spent, more than 15 evaluations are needed,
            // which rules out a hop of one frame per cell.
            Assert.True(cells > 0 && frames > 5 * cells);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MoveHero_ACellCostingMoreThanAWholeTurnIsPlannedAsALaterTurnOfItsOwn()
        {
            PlayerData seat = Seat("Pat", false, Fraction.Poland);
            var world = new TestWorld();
            seat.startingUnit.hero = world.HeroData("Jan");
            seat.startingUnit.creatures[0] = new CreatureCount { creatureData = world.CreatureData("Pikeman"), count = 7 };
            // Every cell costs 1, twice the hero's points for a whole turn.
            seat.startingUnit.movementPoints = 0.5f;
            // A rival seat is added so that the game does not rest on a single seat.
            StartFromMenu(null, seat, Seat("Sam", true, Fraction.USA));
            EngineLoop.RunFrame();
            // Pat is players[0] because seats keep their order.
            Unit hero = FlowScene.Hero(GameManager.Instance.players[0]);
            Vector3 start = hero.transform.position;
            // Two cells away diagonally, so every step of the path costs more than a whole turn's
            // points.
            Vector3 target = start + new Vector3(-2, 2, 0);

            // Planned off the test thread, so a planner that never ends fails the test instead of hanging it.
            var plan = System.Threading.Tasks.Task.Run(() => FlowScene.PlanPath(hero, target));
            // Fails after five seconds instead of blocking. PlanPath runs engine frames on the
            // task's thread.
            Assert.True(plan.Wait(System.TimeSpan.FromSeconds(5)), "planning the path never ended");
            PathEndIndicator end = plan.Result;
            // Nothing is reachable this turn: the marker is red, at the target, one cell a turn.
            Assert.Equal((Vector2)target, (Vector2)end.transform.position);
            // The red colour marks that no step of the path can be taken this turn.
            Assert.Equal(end.notWalkableColor, end.GetComponent<SpriteRenderer>().color);
            Assert.Equal(start, hero.transform.position);

            // Clicking the marker walks nothing this turn, and the hero is not left moving.
            FlowScene.Click(target);
            // Twenty frames give a started walk time to show itself in the position.
            EngineLoop.RunFrames(20);
            Assert.Equal(start, hero.transform.position);
            Assert.False(hero.turnBasedNavAgent.IsMoving);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void EndTurn_EveryPlayerInTurnThenTheCalendarRollsDaysWeeksAndMonths()
        {
            LoadWorldScene();
            EngineLoop.RunFrame();
            TurnManager turns = TurnManager.Instance;
            Player first = turns.GetCurrentPlayer();
            TurnBasedNavAgent agent = FlowScene.Hero(first).turnBasedNavAgent;
            // Points are spent now so that, after the round ends, equal total and remaining points
            // prove they were refilled.
            agent.WasteMovementPoints();
            var order = new List<Player>();
            int days = 0, weeks = 0, months = 0;
            // Subscribed after the first frame, so only changes made by the EndTurn calls below
            // are recorded.
            turns.OnPlayerChanged += order.Add;
            turns.OnDayEnd += () => days++;
            turns.OnWeekEnd += () => weeks++;
            turns.OnMonthEnd += () => months++;

            // With two seats, the first end only passes to the second player, so the day stays 1.
            turns.EndTurn();
            Assert.Equal(1, turns.day);
            // The second end closes the round, bringing turn and day to 2 with one day end.
            turns.EndTurn();
            Assert.Equal((2, 2, 1), (turns.turn, turns.day, days));
            Assert.Equal(agent.GetMovementPoints(), agent.GetMovementPointsLeft());
            // Fifty-four more ends make 56 in all, which is 28 rounds of two seats.
            for (var i = 2; i < 2 * 28; i++)
            {
                turns.EndTurn();
            }

            List<Player> seats = GameManager.Instance.players;
            // OnPlayerChanged reports the player who takes over, so the order starts with seats[1]
            // and then alternates.
            Assert.Equal(new[] { seats[1], seats[0], seats[1], seats[0] }, order.Take(4));
            // Twenty-eight day ends make four week ends and one month end, so a week is seven days
            // and a month four weeks; the turn counter reaches 29.
            Assert.Equal((29, 28, 4, 1), (turns.turn, days, weeks, months));
            // After the month ends, the calendar is back at day 1 of week 1, now in month 2.
            Assert.Equal((1, 1, 2, 1), (turns.day, turns.week, turns.month, turns.year));
            // An even number of ends returns the turn to the first player.
            Assert.Same(first, turns.GetCurrentPlayer());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void WinGame_LastRivalLosesItsCastleForTwoDaysAndThePersonWins()
        {
            LoadWorldScene();
            Player person = FlowScene.Human("Poland");
            Player rival = FlowScene.Player("USA");
            EngineLoop.RunFrame();
            // Added at runtime, with its private countdown set through reflection to two.
            var countdown = rival.gameObject.AddComponent<CastleLostLoseCondition>();
            TestWorld.Set(countdown, "turnsToDefeat", 2);
            // Giving the castle to the neutral player empties the rival's castle list, which
            // starts the countdown.
            rival.castles.Single().SetOwner(GameManager.Instance.neutralPlayer);
            Assert.Empty(rival.castles);

            // The first two ends make one full round, and the rival is still in the game.
            TurnManager.Instance.EndTurn();
            TurnManager.Instance.EndTurn();
            Assert.Contains(rival, GameManager.Instance.players);
            // After two more ends, that is the second round, the rival has lost.
            TurnManager.Instance.EndTurn();
            TurnManager.Instance.EndTurn();

            // Only the person remains, which wins the game.
            Assert.Equal(new[] { person }, GameManager.Instance.players);
            Assert.False(rival.gameObject.activeSelf);
            Assert.Equal(GameState.GameWon, GameManager.Instance.currentGameState);
            // Winning switches from the world manager to the default one.
            Assert.True(DefaultManager.Instance.enabled && !WorldManager.Instance.enabled);
            Assert.True(WinView.Instance.gameObject.activeSelf);
            Assert.Equal("Poland", WinView.Instance.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(person.playerData.tintColor, WinView.Instance.GetComponent<UnityEngine.UI.Image>().color);
            // The win screen stays up a while: the game is won once.
            EngineLoop.RunFrames(50);
            // The win stat reads 1 after the fifty extra frames, so the win was counted once.
            Steamworks.SteamUserStats.GetStat("STAT_WIN", out int wins);
            Assert.Equal(1, wins);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void LoseGame_PersonsHeroDiesAndTheGameIsLost()
        {
            LoadWorldScene();
            Player person = FlowScene.Human("Poland");
            Unit hero = FlowScene.Hero(person);
            // Made on its own object under the person's, then given the hero's data and its
            // private player through reflection, all before the first frame.
            var condition = new GameObject("HeroLose").AddComponent<HeroLoseCondition>();
            condition.transform.SetParent(person.transform);
            condition.heroData = hero.hero.heroData;
            TestWorld.Set(condition, "player", person);
            EngineLoop.RunFrame();

            // The hero's death should trigger the condition at once, without a frame being run.
            hero.Die();

            // The person is removed from players and only the USA seat remains.
            Assert.Equal(new[] { FlowScene.Player("USA") }, GameManager.Instance.players);
            Assert.False(person.gameObject.activeSelf);
            LostView lost = LostView.Instance;
            // gameLost is shown instead of playerLost because the one who lost was the last
            // person.
            Assert.True(lost.gameObject.activeSelf && lost.gameLost.activeSelf && !lost.playerLost.activeSelf);
            Assert.Equal("Poland", lost.GetComponent<TextMeshProUGUI>().text);
            EngineLoop.RunFrames(5);
            Assert.Equal("", Errors);

            // The last person's defeat closes to the menu.
            SceneManager.RegisterScene("Menu", () => new GameObject("MenuRoot"));
            // Set through reflection, since Close reads this scene name after all persons have
            // lost.
            TestWorld.Set(lost, "sceneToLoadAfterAllPlayersLost", "Menu");
            lost.Close();
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LeaveLevel_WinViewsCloseLoadsTheNextSceneAndQuitAsksToQuit()
        {
            LoadWorldScene();
            // A Menu scene that only makes a MenuRoot object, so the load can be checked by
            // finding it.
            SceneManager.RegisterScene("Menu", () => new GameObject("MenuRoot"));
            EngineLoop.RunFrame();
            TestWorld.Set(WinView.Instance, "sceneToLoadOnClose", "Menu");
            // Win is called directly, which brings the WinView up without any turns being played.
            GameManager.Instance.Win(FlowScene.Player("Poland"));

            WinView.Instance.Close();

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("MenuRoot"));
            // No GameManager is left once the Menu scene has replaced the World scene.
            Assert.Empty(Object.FindObjectsOfType<GameManager>());
            Assert.False(Application.quitRequested);
            // A GameManager made fresh, with no world, is enough to raise the quit request.
            new GameObject("GameManager").AddComponent<GameManager>().QuitGame();
            Assert.True(Application.quitRequested);
        }

        /// <summary>An artifact lying on the map, made as its prefab is, awake and started.</summary>
        private static Artifact ArtifactOnMap(ArtifactData data, Vector3 position)
        {
            var artifact = TestWorld.MapObject<Artifact>(data.name, position);
            // Given an audio source and a node blocker, as the artifact's prefab carries them.
            artifact.gameObject.AddComponent<AudioSource>();
            artifact.gameObject.AddComponent<SingleNodeBlocker>();
            // Set before the object is activated; the frame that follows runs its Start.
            artifact.artifactData = data;
            artifact.gameObject.SetActive(true);
            EngineLoop.RunFrame();
            return artifact;
        }

        [Fact]
        public void PickUpArtifact_ClickNextToItEquipsItThenAFullSlotSendsTheNextToTheInventory()
        {
            LoadWorldScene();
            Player person = FlowScene.Human("Poland");
            Unit hero = FlowScene.Hero(person);
            EngineLoop.RunFrame();
            StatisticsValue strength = hero.hero.statistics[StatisticsType.Strenght];
            float before = strength.value;
            var sword = TestWorld.Data<ArtifactData>("Sword");
            // Made a weapon worth +3 strength, so the first sword goes to the weapon slot.
            sword.type = ArtifactType.Weapon;
            sword.heroStatistics.values.Add(new StatisticsValue(3, strength.statisticsData));
            float points = hero.turnBasedNavAgent.GetMovementPointsLeft();
            // Beside the hero, whose own cell is all he covers.
            Vector3 near = hero.transform.position + new Vector3(1, 0, 0);

            Artifact first = ArtifactOnMap(sword, near);
            FlowScene.Click(near);
            Artifact second = ArtifactOnMap(sword, near);
            FlowScene.Click(near);

            Assert.Same(sword, hero.equipment[EquipmentSlotType.Weapon].Item);
            // Strength rises by 3 only once, because the second sword is in the inventory and not
            // worn.
            Assert.Equal(before + 3, strength.value);
            Assert.Equal(new[] { sword, sword }, hero.GetAllItems());
            Assert.Same(sword, hero.inventory.slots[0].item);
            // UnityEngine.Object's == reports destroyed objects as null, so both swords were
            // removed from the map.
            Assert.True(first == null && second == null);
            // Each pickup cost one point, two in all.
            Assert.Equal(points - 2, hero.turnBasedNavAgent.GetMovementPointsLeft());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void UseMapObject_ClickAFarPileWalkThereAndItIsPickedUpOnArrival()
        {
            LoadWorldScene();
            Player person = FlowScene.Human("Poland");
            Unit hero = FlowScene.Hero(person);
            // The pile furthest left is found before the first frame runs.
            Resource pile = Object.FindObjectsOfType<Resource>().OrderBy(x => x.transform.position.x).First();
            EngineLoop.RunFrame();
            float gold = GoldOf(person);
            var picked = new List<float>();
            // Records the value of every pickup, so the test can check it happens exactly once.
            hero.OnPickupResource += x => picked.Add(x.value);
            // The pile is refused while the hero is away from it.
            Assert.False(pile.PickUp(hero));

            PathEndIndicator end = FlowScene.PlanPath(hero, pile.transform.position);
            // Planning a path to the pile ties the marker to the pile's interactable without
            // picking it up.
            Assert.Same(pile.GetComponent<Interactable>(), end.interact.interactable);
            Assert.Equal(gold, GoldOf(person));

            FlowScene.Click(end.transform.position);
            // Clicking the marker walks there, and the pile is destroyed on arrival.
            Assert.True(RunUntil(() => pile == null, 500));
            // The pile's 250 gold is added to the person's stock once.
            Assert.Equal(gold + 250, GoldOf(person));
            Assert.Equal(new[] { 250f }, picked);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void UseMapObject_ClickTheGuardedMineFromAfarWalkThereAndItsGarrisonIsFought()
        {
            LoadWorldScene();
            Unit hero = FlowScene.Hero(FlowScene.Human("Poland"));
            EngineLoop.RunFrame();
            // The scene's guarded mine, whose garrison fights the hero.
            var mine = Object.FindObjectOfType<Game.World.Buildings.ResourceBuildings.ResourceBuilding>();

            PathEndIndicator end = FlowScene.PlanPath(hero, mine.transform.position);
            Assert.Same(mine.GetComponent<Interactable>(), end.interact.interactable);
            FlowScene.Click(mine.transform.position);

            // The walk ends in a battle; RunUntil gives up after 500 frames.
            Assert.True(RunUntil(() => GameManager.Instance.currentGameState == GameState.Battle, 500));
            Assert.Same(hero, Game.Battle.BattleManager.Instance.attacker);
            // The defender is the mine's garrison, not the mine itself.
            Assert.Same(mine.DefendingUnit, Game.Battle.BattleManager.Instance.defender);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void AttackGuard_ClickACellItGuardsThenThePathEndAndTheTauntLeadsToTheBattleWhereTheNeutralsAct()
        {
            LoadWorldScene();
            Unit hero = FlowScene.Hero(FlowScene.Human("Poland"));
            EngineLoop.RunFrame();
            // The scene has exactly one neutral unit, the guard.
            Unit guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            // A cell next to the guard; stepping into it should start the fight.
            Vector3 guarded = guard.transform.position + new Vector3(1, 0, 0);
            // From above, so the cell the hero stops in is not the guard's own.
            hero.transform.position = guarded + new Vector3(2, 2, 0);
            EngineLoop.RunFrame();

            PathEndIndicator end = FlowScene.PlanPath(hero, guarded);
            Assert.Equal((Vector2)guarded, (Vector2)end.transform.position);
            FlowScene.Click(guarded);

            var taunt = UI.TauntMessages.TauntMessageStartBattleView.Instance;
            // Arriving makes the taunt view appear before the battle starts.
            Assert.True(RunUntil(() => taunt.gameObject.activeSelf, 500));
            // A walk in sight ends within 0.1 of the cell, and the stopped hero holds its cell.
            Assert.True(Vector2.Distance(guarded, hero.transform.position) <= 0.1f);
            // The stopped hero blocks his own cell, so the cell reads as not walkable.
            Assert.False(Cell(hero.transform.position).Walkable);
            taunt.StartBattle();
            var battle = Game.Battle.BattleManager.Instance;
            Assert.Same(guard, battle.defender);

            // The neutral wolves move first and act on their own, then the person's stack has its turn.
            Assert.True(RunUntil(() => battle.current != null && battle.current.Player == hero.Player));
            Assert.Equal("", Errors);
        }
    }
}
