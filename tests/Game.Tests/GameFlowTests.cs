using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.PathFinders;
using GameSelection;
using UI.Menu;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Game flow on the World scene: starting a level (from the menu or a save), ending turns and
    /// the calendar, winning, losing, leaving, and a person's hero walking, visiting and picking up.
    /// Every test fails on an exception logged by a message or coroutine.
    /// </summary>
    public class GameFlowTests : EngineTest
    {
        private readonly TextWriter _console = Console.Error;
        private readonly StringWriter _errors = new StringWriter();

        public GameFlowTests()
        {
            Console.SetError(_errors);
        }

        public override void Dispose()
        {
            Console.SetError(_console);
            base.Dispose();
        }

        private static float Gold(Player player) => player.ResourceInventory[ResourceType.Gold]?.value ?? 0f;

        private static PlayerData Seat(string name, bool isAi, Fraction fraction, bool disabled = false)
        {
            return new PlayerData
            {
                name = name, isAi = isAi, fraction = fraction, disabled = disabled,
                startingUnit = TestWorld.Data<UnitData>("Start army"),
                startCastleData = TestWorld.Data<CastleData>("Start castle"),
            };
        }

        [Fact]
        public void StartLevel_FromTheMenu_PersonTakesTheFirstTurnAndDisabledSeatsGo()
        {
            var menu = new GameObject("LoadSceneView").AddComponent<LoadSceneView>();
            menu.canvasGroup = menu.gameObject.AddComponent<CanvasGroup>();
            menu.percentLoaded = menu.gameObject.AddComponent<TextMeshProUGUI>();
            menu.loadFill = menu.gameObject.AddComponent<Image>();
            var level = TestWorld.Data<LevelData>("Level");
            level.endGameIfOtherPlayersLost = false;
            // No difficulty: the scene's neutral player has no PlayerModifiersContainer, which
            // GameManager.Awake reads for any difficulty.
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            menu.Load(WorldScene.Name, new List<PlayerData> { Seat("Pat", false, Fraction.Poland), Seat("Off", true, Fraction.USA, true) }, null, level);
            Assert.True(FlowScene.RunUntil(() => GameManager.Instance != null, 100));
            Player pat = GameManager.Instance.players[0];
            FlowScene.Rig(pat);

            EngineLoop.RunFrame();

            Assert.Same(level, GameManager.Instance.levelData);
            Assert.Equal(new[] { pat }, GameManager.Instance.players);
            Assert.Null(GameObject.Find("USA"));
            Assert.Equal("Pat", pat.playerData.name);
            Assert.Same(pat, TurnManager.Instance.GetCurrentPlayer());
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.True(WorldManager.Instance.enabled && WorldManager.Instance.playerUnitHandler.enabled);
            // The camera is on the person's hero (castles join their owner in their own Start).
            Vector2 camera = WorldManager.Instance.WorldCamera.transform.position;
            Assert.Contains(camera, new[] { (Vector2)FlowScene.Hero(pat).transform.position, (Vector2)pat.castles.Single().transform.position });
            EngineLoop.RunFrames(50);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.Equal("", _errors.ToString());
        }

        [Fact]
        public void MoveHero_ClickPlansThePathAndClickingItsEndWalksIt()
        {
            FlowScene.Load();
            Player person = FlowScene.Human("Poland");
            Unit hero = FlowScene.Hero(person);
            EngineLoop.RunFrame();
            TurnBasedNavAgent agent = hero.turnBasedNavAgent;
            Vector3 start = hero.transform.position;
            Vector3 target = start + new Vector3(-3, 3, 0);

            FlowScene.Click(target);
            PathEndIndicator end = hero.PathIndicator.pathEndIndicator;
            Assert.True(FlowScene.RunUntil(() => end.gameObject.activeSelf, 50));
            Assert.Equal((Vector2)target, (Vector2)end.transform.position);
            Assert.Equal(start, hero.transform.position);

            FlowScene.Click(target);
            Assert.True(FlowScene.RunUntil(() => !agent.IsMoving && hero.transform.position != start, 500));
            Assert.Equal((Vector2)target, (Vector2)hero.transform.position);
            Assert.True(agent.GetMovementPointsLeft() < agent.GetMovementPoints());
            Assert.Equal("", _errors.ToString());
        }
    }
}
