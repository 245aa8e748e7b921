/*
 * Drives the computer player through whole turns of the World scene and checks the difficulty
 * settings that tune it. Most tests fill SiSharedData tables before a turn (scripted gold grants,
 * attack-chance bands by power share, unit-count thresholds by turn, castle pickups, creature
 * multiplication), then call RunTurnOf, which runs frames until the turn moves on, and then
 * inspect gold, units and castles. One test instead builds a small world by hand and checks that
 * starting a new game copies the difficulty data into GameManager, SiSharedData and the players'
 * inventories. Stay and Grant prepare a player or a scripted grant.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Calculations;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.UnitSkills;
using GameSelection;
using Host;
using SaveSystem;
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
            StartWorldScene();
            Player a = GameManager.Instance.players[0];
            // Scripted grants of 100000 gold on turn 1 and 500000 on turn 2.
            SiSharedData.Instance.siAddResources = new List<SiAddResources> { Grant(1, 100000), Grant(2, 500000) };
            float goldOfA = 0, goldOfB = 0;
            // Records both players' gold at the moment the turn changes hands, before the next
            // player can act.
            TurnManager.Instance.OnPlayerChanged += player =>
            {
                goldOfA = GoldOf(a);
                goldOfB = GoldOf(GameManager.Instance.players[1]);
            };

            RunTurnOf(a);

            Assert.Equal(GameManager.Instance.players[1], TurnManager.Instance.GetCurrentPlayer());
            // At the handover A holds between the two grant amounts, so the turn-1 grant was paid
            // and the turn-2 grant was not.
            Assert.InRange(goldOfA, 100000, 500000);
            // B has not been given the turn-1 grant during A's turn.
            Assert.True(goldOfB < 100000);
        }

        [Fact]
        public void NewGame_DifficultySetsUpComputerAndResources()
        {
            new TestWorld();
            Player neutral = TestWorld.Player("Neutral"), a = TestWorld.Player("A"), b = TestWorld.Player("B");
            // The neutral player gets a child holding a PlayerModifiersContainer.
            new GameObject("Modifiers").AddComponent<Game.World.Modifiers.Player.PlayerModifiersContainer>().transform.SetParent(neutral.transform);
            GameManager gameManager = TestWorld.GameManager(neutral, a, b);
            SiSharedData shared = new GameObject("SiSharedData").AddComponent<SiSharedData>();
            ResourceData gold = TestWorld.Data<ResourceData>("Gold");
            DifficultyData difficulty = TestWorld.Data<DifficultyData>("Hard");
            difficulty.difficulty = (DifficultyType)2;
            // A single scripted grant on turn 3, checked only for being shared by reference.
            difficulty.siAddResources = new List<SiAddResources> { new SiAddResources { turn = 3 } };
            difficulty.unitAttackChance = new List<UnitAttackChance> { new UnitAttackChance(new MinMaxValue(0, 2), 1) };
            difficulty.unitTurnThresholds = new List<UnitTurnThreshold> { new UnitTurnThreshold { turn = 1, unitsCount = 4 } };
            difficulty.resourcesForPlayer.Add(new ResourceValue(300, gold));
            LoadSceneView menu = new GameObject("LoadSceneView").AddComponent<LoadSceneView>();
            menu.levelData = TestWorld.Data<LevelData>("Skirmish");
            menu.difficultyData = difficulty;
            // No players and no save data, so the setup runs as a new game.
            menu.players = null;
            menu.worldSaveData = null;

            // Activating the manager runs its setup, which the assertions below check against the
            // difficulty data.
            gameManager.gameObject.SetActive(true);

            Assert.Equal((DifficultyType)2, gameManager.difficultyType);
            // Same instances, not copies: later edits to the difficulty lists reach the computer
            // player.
            Assert.Same(difficulty.siAddResources, shared.siAddResources);
            Assert.Same(difficulty.unitAttackChance, shared.unitAttackChance);
            // The only threshold starts at turn 1, so on the first turn it gives 4 units.
            Assert.Equal(4, shared.GetUnitTurnThreshold().unitsCount);
            Assert.All(new[] { a, b }, x => Assert.Equal(300, x.ResourceInventory[gold.resourceType].value));
            // The neutral player gets no gold entry at all.
            Assert.Null(neutral.ResourceInventory[gold.resourceType]);
        }

        [Fact]
        public void ComputerHero_AttacksByPowerShareBandsAndOnlyEnemies()
        {
            StartWorldScene();
            Unit heroA = Player(0).GetUnits().Single();
            Unit heroB = Player(1).GetUnits().Single();
            Unit guard = GameManager.Instance.neutralPlayer.GetUnits(false).First();
            // A power share below 0.5 gives an attack chance of 0, and from 0.5 to 1.01 it gives
            // 1.
            SiSharedData.Instance.unitAttackChance = new List<UnitAttackChance>
            {
                new UnitAttackChance(new MinMaxValue(0, 0.5f), 0),
                new UnitAttackChance(new MinMaxValue(0.5f, 1.01f), 1)
            };

            // With no target there is nothing to refuse.
            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(null));
            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(guard));
            // The weak guard falls in the 0-chance band against hero A.
            Assert.False(guard.HeroUnitSi.CanDefeatUnit(heroA));
            Assert.True(heroA.HeroUnitSi.CanDefeatUnit(heroB));
            // A hero never accepts itself as a target.
            Assert.False(heroA.HeroUnitSi.CanDefeatUnit(heroA));

            SiSharedData.Instance.unitTurnThresholds = new List<UnitTurnThreshold>
            {
                new UnitTurnThreshold { turn = 1, unitsCount = 1 },
                new UnitTurnThreshold { turn = 7, unitsCount = 2 }
            };
            TurnManager.Instance.turn = 10;
            // On turn 10 the entry for turn 7, the latest one not after the current turn, applies.
            Assert.Equal(2, SiSharedData.Instance.GetUnitTurnThreshold().unitsCount);
            TurnManager.Instance.turn = 6;
            // On turn 6 only the turn-1 entry has started.
            Assert.Equal(1, SiSharedData.Instance.GetUnitTurnThreshold().unitsCount);
        }

        [Theory]
        [InlineData(300, false)]
        [InlineData(10, true)]
        public void ComputerHero_AttacksOnlyAnArmyItsPowerRuleAccepts(int wolves, bool attacked)
        {
            StartWorldScene();
            Unit guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            // Sets the size of the single neutral guard's first stack: 300 wolves are expected to
            // deter the heroes, 10 are not.
            guard.creatures[0].count = wolves;

            RunTurnOf(Player(0));
            RunTurnOf(Player(1));

            // A beaten guard may be destroyed (a destroyed Unity object compares equal to null) or
            // only marked dead.
            Assert.Equal(attacked, guard == null || !guard.isAlive);
            // Whatever happened, neither computer hero was lost.
            Assert.All(GameManager.Instance.players, x => Assert.True(x.GetUnits().Single().isAlive));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void ComputerPlayer_BuildsFromItsCastleQueue()
        {
            LoadWorldScene();
            WorldScene.AddDwellings();
            // One frame starts the castles with the dwellings just added.
            EngineLoop.RunFrame();
            Player a = Player(0);
            a.ResourceInventory.Add(new ResourceValue(1000, SceneGold));

            RunTurnOf(a);

            CastleBuilding dwelling = TestWorld.CastleOf(a).GetBuilding(CastleBuildingType.CreatureBarracks1);
            // The null-conditional makes a missing building fail the assertion instead of
            // throwing.
            Assert.Equal(1, dwelling?.GetLevel());
            // The day's build has been used.
            Assert.False(TestWorld.CastleOf(a).CanBuildBuilding());
            // The other player's castle is untouched during A's turn.
            Assert.Equal(1, TestWorld.CastleOf(Player(1)).Level);
        }

        [Fact]
        public void ComputerPlayer_BuysCreaturesItCanAfford()
        {
            LoadWorldScene();
            WorldScene.AddDwellings();
            EngineLoop.RunFrame();
            Player a = Player(0);
            // With its hero out of play, A's gold changes only through the castle.
            Stay(a);
            a.ResourceInventory.Add(new ResourceValue(400, SceneGold));

            RunTurnOf(a);

            var dwelling = (CreatureBarracksBuilding)TestWorld.CastleOf(a).GetBuilding(CastleBuildingType.CreatureBarracks1);
            // Five creatures of the dwelling's type reach the garrison, one stays in stock, and
            // the 400 gold is spent to exactly 0.
            Assert.Equal(5, TestWorld.CastleOf(a).DefendingUnit.creatures.Where(x => x != null && x.creatureData == dwelling.GetCreatureData()).Sum(x => x.count));
            Assert.Equal(1, dwelling.Count());
            Assert.Equal(0, GoldOf(a));
        }

        [Fact]
        public void ComputerPlayer_RecruitsAHeroBelowTheThresholdAndItActs()
        {
            LoadWorldScene();
            Player a = Player(0);
            UnitData offered = GameObjectManager.Instance.unitData[1];
            var barracks = TestWorld.CastleBuilding<HeroBarracksBuildingData>(CastleBuildingType.HeroBarracks, "heroLevelData", 1,
                new HeroBarracksBuildingLevelData { units = new List<UnitData> { offered } });
            TestWorld.CastleOf(a).CastleData.buildings.Add(barracks);
            EngineLoop.RunFrame();
            // The threshold asks for 2 heroes from turn 1 on, and A has one, so A is expected to
            // recruit.
            SiSharedData.Instance.unitTurnThresholds = new List<UnitTurnThreshold> { new UnitTurnThreshold { turn = 1, unitsCount = 2 } };

            RunTurnOf(a);

            Unit recruit = a.GetUnits().Single(x => x.unitData == offered);
            Assert.True(recruit.gameObject.activeSelf);
            // The recruit has already spent movement points, which shows it acted in the same
            // turn.
            Assert.True(recruit.turnBasedNavAgent.GetMovementPointsLeft() < offered.movementPoints);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void ComputerHero_TakesCastleUnitsAndScriptedCreatureBonus()
        {
            StartWorldScene();
            Player a = Player(0);
            Unit hero = a.GetUnits().Single();
            Castle castle = TestWorld.CastleOf(a);
            // Castle units are due for pickup on turn 1, and tier-1 creatures are to be multiplied
            // on the same turn.
            SiSharedData.Instance.siGetUnitsFromCastles = new List<SiGetUnitsFromCastle> { new SiGetUnitsFromCastle { turn = 1 } };
            SiSharedData.Instance.siMultiplyUnits = new List<SiMultiplyUnits>
            {
                new SiMultiplyUnits { turn = 1, siMultiplyUnitsByTiers = new List<SiMultiplyUnits.SiMultiplyUnitsByTier> { new SiMultiplyUnits.SiMultiplyUnitsByTier { creatureTier = CreatureTier.Tier1, value = 10, maxValue = 25 } } }
            };
            int wolves = castle.DefendingUnit.creatures.Where(x => x != null).Sum(x => x.count);
            Assert.True(wolves > 0);

            RunTurnOf(a);

            // The garrison is emptied into the hero.
            Assert.Equal(0, castle.DefendingUnit.creatures.Where(x => x != null).Sum(x => x.count));
            // The hero's 20 footmen end as 30.
            Assert.Equal(30, TestWorld.Count(hero, "Footman"));
            // The wolves keep their count after the move.
            Assert.Equal(wolves, TestWorld.Count(hero, "Wolf"));
        }

        [Fact]
        public void ComputerHero_FetchesCastleUnitsOnTheTurnTheyAreDue()
        {
            StartWorldScene();
            Player a = Player(0);
            Unit hero = a.GetUnits().Single();
            Unit garrison = TestWorld.CastleOf(a).DefendingUnit;
            int wolves = TestWorld.Count(garrison, "Wolf");
            SiSharedData.Instance.siGetUnitsFromCastles = new List<SiGetUnitsFromCastle> { new SiGetUnitsFromCastle { turn = 2 } };
            // Six points on turn 1: its walk to a pickup is still unfinished when the units fall due.
            hero.turnBasedNavAgent.SetMovementPointsLeft(6);
            RunTurnOf(a);
            RunTurnOf(Player(1));

            // By A's second turn, the pickup due on turn 2 has moved all the garrison's wolves to
            // the hero.
            RunTurnOf(a);

            Assert.Equal(0, TestWorld.Count(garrison, "Wolf"));
            Assert.Equal(wolves, TestWorld.Count(hero, "Wolf"));
        }

        [Fact]
        public void ComputerHero_SpendsAtMostFiveSkillPoints()
        {
            LoadWorldScene();
            Unit hero = Player(0).GetUnits().Single();
            var branch = new UnitSkillBranch();
            // Two skills of up to 3 levels each, every upgrade costing 1 point: 6 possible levels
            // against 7 points.
            foreach (string name in new[] { "Might", "Lore" })
            {
                var skill = TestWorld.Data<HeroStatisticsUnitSkill>(name);
                skill.maxLevel = 3;
                skill.upgradeCost = new List<int> { 1, 1, 1 };
                branch.unitSkills.Add(skill);
            }

            var tree = new UnitSkillTree();
            tree.unitSkillBranches.Add(branch);
            hero.unitData.skillTree = new UnitSkillContainer { skillPoints = 7, unitSkillTrees = new List<UnitSkillTree> { tree } };
            // Re-initializes the hero so the new skill tree takes effect, and the next frame
            // applies it.
            hero.Init(hero.unitData);
            EngineLoop.RunFrame();

            RunTurnOf(Player(0));

            // Only 5 of the 7 points are spent, leaving 2, even though a sixth level was still
            // affordable.
            Assert.Equal(2, hero.skillTree.skillPoints);
            Assert.Equal(5, hero.skillTree.unitSkillTrees[0].unitSkillBranches[0].unitSkills.Sum(x => x.level));
        }

        /// <summary>Runs frames until the turn passes from player.</summary>
        private static void RunTurnOf(Player player)
        {
            // The frame cap makes a turn that never ends fail the assertion rather than hang.
            Assert.True(RunUntil(() => TurnManager.Instance.GetCurrentPlayer() != player, Program.FramesPerDayCap));
        }

        /// <summary>The player's heroes keep out of this turn (no pickups, mines or battles).</summary>
        private static void Stay(Player player)
        {
            // Deactivates the player's single hero for the turn.
            player.GetUnits().Single().gameObject.SetActive(false);
        }

        private static Player Player(int index) => GameManager.Instance.players[index];

        private static SiAddResources Grant(int turn, float gold)
        {
            // A gold-only inventory for one scripted grant on the given turn.
            var inventory = new ResourceInventory();
            inventory.Set(new ResourceValue(gold, SceneGold));
            return new SiAddResources { turn = turn, resourceInventory = inventory };
        }
    }
}
