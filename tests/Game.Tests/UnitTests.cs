/*
 * Tests world armies through a TestWorld that the constructor builds. xUnit creates a new test
 * class instance for each test, so every test gets a fresh world. TestWorld.Counts reads the seven
 * army slots as counts, with 0 for an empty slot. The last test assembles the managers, win view
 * and GameManager needed for a unit's death to reach a win condition.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.WinConditions;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using GameSelection;
using Steamworks.NET;
using TMPro;
using UI.WinLoseViews;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// World armies (Unit): exchanging creature stacks between two armies, an army's death
    /// reaching its owner and a kill-this-unit win condition.
    /// </summary>
    public class UnitTests : EngineTest
    {
        private readonly TestWorld _world;

        public UnitTests()
        {
            _world = new TestWorld();
        }

        [Fact]
        public void MovingCreaturesIntoAnotherArmyStacksSameKindsAndKeepsTheMinimum()
        {
            var footman = _world.CreatureData("Footman");
            var wolf = _world.CreatureData("Wolf");
            var archer = _world.CreatureData("Archer");
            var player = TestWorld.Player("Red");
            // The hero has 10 footmen and 3 wolves. The garrison has 5 footmen and 2 archers.
            var hero = _world.SpawnUnit(player, _world.HeroData("Anna"), (footman, 10), (wolf, 3));
            var garrison = _world.SpawnUnit(player, null, (footman, 5), (archer, 2));

            // The garrison must keep one living stack: its footmen join the hero's, the archers stay.
            hero.MoveCreaturesFrom(garrison, true, 1);
            // Footmen combine, 10 + 5 = 15. The garrison keeps its archers, 2, as its one
            // remaining stack.
            Assert.Equal(new[] { 15, 3, 0, 0, 0, 0, 0 }, TestWorld.Counts(hero));
            Assert.Equal(new[] { 0, 2, 0, 0, 0, 0, 0 }, TestWorld.Counts(garrison));

            // With no minimum, the archers move into the hero's first free slot, index 2, and the
            // garrison is left empty.
            hero.MoveCreaturesFrom(garrison, true);
            Assert.Equal(new[] { 15, 3, 2, 0, 0, 0, 0 }, TestWorld.Counts(hero));
            Assert.All(garrison.creatures, Assert.Null);
            // The moved stack now belongs to the hero and is parented under it. The army stays a
            // hero.
            Assert.Same(hero, hero.creatures[2].unit);
            Assert.Same(hero.transform, hero.creatures[2].transform.parent);
            Assert.NotNull(hero.hero);
        }

        [Fact]
        public void SwappingArmiesExchangesEveryStackAndAFullArmyTakesNoNewKind()
        {
            var kinds = Enumerable.Range(0, 8).Select(i => _world.CreatureData("Kind" + i)).ToArray();
            var player = TestWorld.Player("Red");
            // Kinds 0 to 6 fill all seven slots, with counts 1 to 7.
            var full = _world.SpawnUnit(player, null, kinds.Take(7).Select((k, i) => (k, i + 1)).ToArray());
            var small = _world.SpawnUnit(player, null, (kinds[0], 20));

            // A full army rejects kind 7, which it lacks, but accepts more of kind 0, making 1 + 5
            // = 6.
            Assert.False(full.AddCreature(kinds[7], 5, false));
            Assert.True(full.AddCreature(kinds[0], 5, false));

            // The swap exchanges every stack. The stacks moved to the small army take it as their
            // owner.
            full.SwapUnitsWith(small);
            Assert.Equal(new[] { 20, 0, 0, 0, 0, 0, 0 }, TestWorld.Counts(full));
            Assert.Equal(new[] { 6, 2, 3, 4, 5, 6, 7 }, TestWorld.Counts(small));
            Assert.All(small.creatures, c => Assert.Same(small, c.unit));
        }

        [Fact]
        public void KilledArmyLeavesItsPlayerAndItsKillWinConditionWinsTheGame()
        {
            var human = TestWorld.Player("Blue", false);
            var computer = TestWorld.Player("Red");
            var boss = _world.SpawnUnit(computer, null, (_world.CreatureData("Dragon"), 1));
            boss.gameObject.AddComponent<KillUnitWinCondition>();

            // The scene's state managers (asleep), Steam achievements, the win view and the level.
            var managers = new GameObject("Managers");
            managers.SetActive(false);
            managers.AddComponent<WorldManager>();
            managers.AddComponent<BattleManager>();
            managers.AddComponent<CastleManager>();
            managers.AddComponent<DefaultManager>();
            managers.AddComponent<SteamAchievementsManager>();
            var winView = new GameObject("WinView").AddComponent<WinView>();
            TestWorld.Set(winView, "playerImage", winView.gameObject.AddComponent<Image>());
            TestWorld.Set(winView, "playerName", winView.gameObject.AddComponent<TextMeshProUGUI>());
            winView.gameObject.SetActive(false);
            // The GameManager is built with a neutral player, the human and the computer, and is
            // activated only once everything else exists.
            var gameManager = TestWorld.GameManager(TestWorld.Player("Neutral", true, Fraction.Neutral), human, computer);
            gameManager.levelData = TestWorld.Data<LevelData>("Level");
            gameManager.gameObject.SetActive(true);

            // The boss's death removes it from the computer's units and fires its kill win
            // condition. The game becomes won and the win view shows the human player's name,
            // "Blue".
            boss.Die();

            Assert.DoesNotContain(boss, TestWorld.Get<List<Unit>>(computer, "units"));
            Assert.Equal(GameState.GameWon, gameManager.currentGameState);
            Assert.True(winView.gameObject.activeSelf);
            Assert.Equal("Blue", winView.GetComponent<TextMeshProUGUI>().text);
        }
    }
}
