using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Calculations;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using GameSelection;
using Host;
using SI;
using SI.SIScriptedActions;
using UI.Menu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The computer player's turn on the world map and the difficulty settings that tune it.
    /// </summary>
    public class ComputerPlayerTests : EngineTest
    {
        [Fact]
        public void ComputerPlayer_TakesItsTurnWithScriptedResources()
        {
            LoadWorld();
            Player a = GameManager.Instance.players[0];
            SiSharedData.Instance.siAddResources = new List<SiAddResources> { Grant(1, 100000), Grant(2, 500000) };
            float goldOfA = 0, goldOfB = 0;
            TurnManager.Instance.OnPlayerChanged += player =>
            {
                goldOfA = GoldOf(a);
                goldOfB = GoldOf(GameManager.Instance.players[1]);
            };

            for (var frame = 0; TurnManager.Instance.GetCurrentPlayer() == a && frame < Program.FramesPerDayCap; frame++)
            {
                EngineLoop.RunFrame();
            }

            Assert.Equal(GameManager.Instance.players[1], TurnManager.Instance.GetCurrentPlayer());
            Assert.InRange(goldOfA, 100000, 500000);
            Assert.True(goldOfB < 100000);
        }

        [Fact]
        public void NewGame_DifficultySetsUpComputerAndResources()
        {
            new TestWorld();
            Player neutral = TestWorld.Player("Neutral"), a = TestWorld.Player("A"), b = TestWorld.Player("B");
            new GameObject("Modifiers").AddComponent<Game.World.Modifiers.Player.PlayerModifiersContainer>().transform.SetParent(neutral.transform);
            GameManager gameManager = TestWorld.GameManager(neutral, a, b);
            SiSharedData shared = new GameObject("SiSharedData").AddComponent<SiSharedData>();
            ResourceData gold = TestWorld.Data<ResourceData>("Gold");
            DifficultyData difficulty = TestWorld.Data<DifficultyData>("Hard");
            difficulty.difficulty = (DifficultyType)2;
            difficulty.siAddResources = new List<SiAddResources> { new SiAddResources { turn = 3 } };
            difficulty.unitAttackChance = new List<UnitAttackChance> { new UnitAttackChance(new MinMaxValue(0, 2), 1) };
            difficulty.unitTurnThresholds = new List<UnitTurnThreshold> { new UnitTurnThreshold { turn = 1, unitsCount = 4 } };
            difficulty.resourcesForPlayer.Add(new ResourceValue(300, gold));
            LoadSceneView menu = new GameObject("LoadSceneView").AddComponent<LoadSceneView>();
            menu.levelData = TestWorld.Data<LevelData>("Skirmish");
            menu.difficultyData = difficulty;
            menu.players = null;
            menu.worldSaveData = null;

            gameManager.gameObject.SetActive(true);

            Assert.Equal((DifficultyType)2, gameManager.difficultyType);
            Assert.Same(difficulty.siAddResources, shared.siAddResources);
            Assert.Same(difficulty.unitAttackChance, shared.unitAttackChance);
            Assert.Equal(4, shared.GetUnitTurnThreshold().unitsCount);
            Assert.All(new[] { a, b }, x => Assert.Equal(300, x.ResourceInventory[gold.resourceType].value));
            Assert.Null(neutral.ResourceInventory[gold.resourceType]);
        }

        [Fact]
        public void ComputerHero_AttacksByPowerShareBandsAndOnlyEnemies()
        {
            LoadWorld();
            Unit heroA = Player(0).GetUnits().Single();
            Unit heroB = Player(1).GetUnits().Single();
            Unit guard = GameManager.Instance.neutralPlayer.GetUnits(false).First();
            SiSharedData.Instance.unitAttackChance = new List<UnitAttackChance>
            {
                new UnitAttackChance(new MinMaxValue(0, 0.5f), 0),
                new UnitAttackChance(new MinMaxValue(0.5f, 1.01f), 1)
            };

            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(null));
            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(guard));
            Assert.False(guard.HeroUnitSi.CanDefeatUnit(heroA));
            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(heroB));
            Assert.False(heroA.HeroUnitSi.CanDefeatUnit(heroA));

            SiSharedData.Instance.unitTurnThresholds = new List<UnitTurnThreshold>
            {
                new UnitTurnThreshold { turn = 1, unitsCount = 1 },
                new UnitTurnThreshold { turn = 7, unitsCount = 2 }
            };
            TurnManager.Instance.turn = 10;
            Assert.Equal(2, SiSharedData.Instance.GetUnitTurnThreshold().unitsCount);
            TurnManager.Instance.turn = 6;
            Assert.Equal(1, SiSharedData.Instance.GetUnitTurnThreshold().unitsCount);
        }

        private static void LoadWorld()
        {
            LoadWorldScene();
            EngineLoop.RunFrame();
        }

        private static ResourceData GoldData() => Object.FindObjectOfType<Game.World.Buildings.ResourceBuildings.ResourceBuilding>().resourcesPerTurn[0].resourceData;

        private static Player Player(int index) => GameManager.Instance.players[index];

        private static SiAddResources Grant(int turn, float gold)
        {
            var inventory = new ResourceInventory();
            inventory.Set(new ResourceValue(gold, GoldData()));
            return new SiAddResources { turn = turn, resourceInventory = inventory };
        }
    }
}
