/*
 * Builds a small test world with the player under test and a neutral computer player, then takes
 * heroes through experience, skill learning, equipment and player modifiers. After each step it
 * checks statistics, stack counts and gold. Army creates the hero with ten footmen that each test
 * starts from. The Stat, Stats and Kind helpers build the statistic and creature assets that Army
 * and the tests use. PassDays ends days, which is when skill income and modifier durations take
 * effect, and EngineLoop runs frames so that Unity's end-of-frame destruction happens.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tips;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Modifiers.Player;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.UnitSkills;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Heroes and armies: experience and levels, the skill tree, artifacts, and the
    /// player's timed modifiers, with one computer player whose turns end the days.
    /// </summary>
    public class HeroTests : EngineTest
    {
        /// <summary>
        /// The world every helper spawns into. xUnit builds a new instance for each test, so no
        /// test sees another's units.
        /// </summary>
        private readonly TestWorld _world;
        private readonly Player _player;
        /// <summary>
        /// Shared assets, so hero levels, skills and artifacts all add to the same strength and
        /// health entries that Value reads.
        /// </summary>
        private readonly StatisticsData _strength;
        private readonly StatisticsData _health;

        public HeroTests()
        {
            _world = new TestWorld();
            _strength = Stat(StatisticsType.Strenght);
            _health = Stat(StatisticsType.Health);
            new GameObject("Tips").AddComponent<TipsManager>();
            _player = TestWorld.Player("Red");
            // The neutral computer player and the player under test share one game manager; its
            // day ends are what PassDays advances.
            TestWorld.GameManager(TestWorld.Player("Neutral", true, Fraction.Neutral), _player);
        }

        private static StatisticsData Stat(StatisticsType type)
        {
            var data = TestWorld.Data<StatisticsData>(type.ToString());
            // The type is set by hand on the asset, because Statistics lookups such as Value go by
            // type, not by asset name.
            data.statisticsType = type;
            return data;
        }

        private static Statistics Stats(StatisticsData data, float value)
        {
            var statistics = new Statistics();
            // One value per Statistics, so a bonus made here adds exactly that amount; for
            // example, Stats(_strength, 3) adds 3 strength.
            statistics.values.Add(new StatisticsValue(value, data));
            return statistics;
        }

        private CreatureData Kind(string name, int id, CreatureTier tier)
        {
            var kind = _world.CreatureData(name);
            kind.id = id;
            kind.tier = tier;
            // Every creature kind starts at 10 health, the baseline that skills and rings add to
            // below.
            kind.baseStatistics = Stats(_health, 10);
            return kind;
        }

        /// <summary>A hero (levels at 100, 300 and 600 experience) with ten footmen.</summary>
        private Unit Army(UnitSkillContainer skillTree = null)
        {
            var heroData = _world.HeroData("Anna");
            // Thresholds are total experience: 100 reaches level 2, 300 level 3 and 600 level 4.
            heroData.levelTable = new[] { 100f, 300f, 600f };
            heroData.levelUpStatistics = Stats(_strength, 1);
            heroData.baseStatistics = Stats(_strength, 2);
            heroData.baseStatistics.values.Add(new StatisticsValue(5, Stat(StatisticsType.Mana)));
            heroData.baseStatistics.values.Add(new StatisticsValue(10, Stat(StatisticsType.MaxMana)));
            // One stack of ten tier-one footmen, which later checks read as creature index 0.
            var unit = _world.SpawnUnit(_player, heroData, (Kind("Footman", 1, CreatureTier.Tier1), 10));
            if (skillTree != null)
            {
                // SpawnUnit's data, with the skill tree an asset would hold.
                unit.unitData.skillTree = skillTree;
                // Running Init again makes the unit build its skill tree from the data.
                // LearnAndUpgradeSkills checks that the result is a copy, so learning never raises
                // the assets passed in.
                unit.Init(unit.unitData);
            }

            return unit;
        }

        private static float Value(Statistics statistics, StatisticsType type) => statistics[type].value;

        [Fact]
        public void HeroGainsExperienceAndLevelsUp()
        {
            var unit = Army();
            var hero = unit.hero;
            var levels = new List<int>();
            // Each level reached is recorded in order through the event.
            hero.LevelUp += levels.Add;

            // 50 is below the first threshold of 100, so the hero stays at level 1.
            hero.AddExperience(50);
            Assert.Equal(1, hero.level);

            // 350 crosses 100 and 300: two levels, each with its statistics and a skill point.
            hero.AddExperience(300);
            Assert.Equal(new[] { 2, 3 }, levels);
            // Base strength 2, plus 1 from levelUpStatistics for each of the two levels, gives 4.
            Assert.Equal(4, Value(hero.statistics, StatisticsType.Strenght));
            Assert.Equal(2, unit.skillTree.skillPoints);
            // The total is now 350, so the 600 threshold is 250 away.
            Assert.Equal(250, hero.GetMissingExperienceToNextLevel());

            // Past the end of the table the last threshold is reused.
            hero.AddExperience(1000);
            // At 1350 total the hero passes 600 and stops at level 4 instead of climbing further.
            Assert.Equal(4, hero.level);
            Assert.Equal(600, hero.GetExperienceToNextLevel());
        }

        [Fact]
        public void LearnAndUpgradeSkills()
        {
            var might = ScriptableObject.CreateInstance<HeroStatisticsUnitSkill>();
            might.id = 1;
            might.maxLevel = 2;
            might.upgradeCost = new List<int> { 1, 2 };
            // Might costs 1 point for level 1 and 2 points for level 2, and grants the hero 3 and
            // then 5 strength.
            might.statisticsPerLevel = new List<Statistics> { Stats(_strength, 3), Stats(_strength, 5) };
            var toughness = ScriptableObject.CreateInstance<BattleUnitStatisticsUnitSkill>();
            toughness.id = 2;
            toughness.maxLevel = 1;
            toughness.upgradeCost = new List<int> { 1 };
            // Toughness adds its 4 health to creatures, not to the hero, and stays locked until
            // might reaches level 1.
            toughness.battleUnitStatisticsUnitSkillType = BattleUnitStatisticsUnitSkillType.Creature;
            toughness.statisticsPerLevel = new List<Statistics> { Stats(_health, 4) };
            toughness.requiredSkills = new List<RequiredSkillToUnblock> { new RequiredSkillToUnblock { id = 1, level = 1 } };
            var gold = TestWorld.Data<ResourceData>("Gold");
            var estates = ScriptableObject.CreateInstance<ResourceGeneratorUnitSkill>();
            estates.id = 3;
            estates.maxLevel = 1;
            estates.upgradeCost = new List<int> { 1 };
            // The estates give 125 gold per day, but only once learnt.
            estates.resourcesPerDay = new List<ResourceValue> { new ResourceValue(125, gold) };
            // An asset that already holds level 1 pays from the start.
            var rents = ScriptableObject.CreateInstance<ResourceGeneratorUnitSkill>();
            rents.id = 4;
            rents.level = 1;
            rents.maxLevel = 1;
            rents.upgradeCost = new List<int> { 1 };
            rents.resourcesPerDay = new List<ResourceValue> { new ResourceValue(50, gold) };
            var tree = new UnitSkillTree();
            // All four skills sit in one branch of one tree, at indexes 0 to 3 in this order.
            tree.unitSkillBranches.Add(new UnitSkillBranch { unitSkills = new List<UnitSkill> { might, toughness, estates, rents } });
            // Three skill points: enough for might, toughness and the estates at one point each.
            var unit = Army(new UnitSkillContainer { skillPoints = 3, unitSkillTrees = new List<UnitSkillTree> { tree } });
            var skills = unit.skillTree.unitSkillTrees[0].unitSkillBranches[0].unitSkills;

            // The tree is the unit's own copy; toughness waits for might.
            Assert.NotSame(might, skills[0]);
            Assert.False(skills[1].CanLearn(unit.skillTree.skillPoints));
            skills[0].LevelUp();
            // Base strength 2 plus might's first level of 3 gives 5.
            Assert.Equal(5, Value(unit.hero.statistics, StatisticsType.Strenght));
            Assert.True(skills[1].CanLearn(unit.skillTree.skillPoints));
            skills[1].LevelUp();
            // Footman base health 10 plus toughness's 4 gives 14.
            Assert.Equal(14, Value(unit.creatures[0].statistics, StatisticsType.Health));
            // 3 points minus 1 for might and 1 for toughness leaves 1.
            Assert.Equal(1, unit.skillTree.skillPoints);
            // Might's second level costs 2, more than the 1 point left.
            Assert.False(skills[0].CanLearn(unit.skillTree.skillPoints));
            // The asset itself stays at level 0; only the unit's copy was raised.
            Assert.Equal(0, might.level);

            // The estates pay the owner each day end once learnt, the rents (50) from the start.
            skills[2].LevelUp();
            PassDays(2);
            // Two day ends, each paying 125 from the estates and 50 from the rents, give 2 × 175 =
            // 350 gold.
            Assert.Equal(350, _player.ResourceInventory[ResourceType.Gold].value);

            // Might beyond the level toughness asks for still unlocks it.
            var second = Army(new UnitSkillContainer { skillPoints = 4, unitSkillTrees = new List<UnitSkillTree> { tree } }).skillTree;
            var secondSkills = second.unitSkillTrees[0].unitSkillBranches[0].unitSkills;
            secondSkills[0].LevelUp();
            // Two levels of might cost 1 + 2 = 3 of the 4 points, which leaves 1 for toughness.
            secondSkills[0].LevelUp();
            Assert.True(secondSkills[1].CanLearn(second.skillPoints));
        }

        [Fact]
        public void EquipAndCarryArtifacts()
        {
            var unit = Army();
            ArtifactData Ring(int id)
            {
                // Every ring is an equipment artifact that gives the hero 2 strength and each
                // creature 5 health.
                var ring = TestWorld.Data<ArtifactData>("Ring" + id);
                ring.id = id;
                ring.type = ArtifactType.Equipment;
                ring.heroStatistics = Stats(_strength, 2);
                ring.creatureStatistics = Stats(_health, 5);
                return ring;
            }

            // Two rings fill both ring slots and add their bonuses; a third has no room.
            Assert.True(unit.equipment.AddItemToEmptySlot(Ring(1)));
            Assert.True(unit.equipment.AddItemToEmptySlot(Ring(2)));
            var third = Ring(3);
            Assert.False(unit.equipment.AddItemToEmptySlot(third));
            // Base strength 2 plus 2 per ring gives 6. Footman health 10 plus 5 per ring gives 20.
            Assert.Equal(6, Value(unit.hero.statistics, StatisticsType.Strenght));
            Assert.Equal(20, Value(unit.creatures[0].statistics, StatisticsType.Health));
            // Only the equipped rings are listed, in slot order; the third is not yet in the pack
            // at this point.
            Assert.Equal(new[] { 1, 2 }, unit.GetAllItems().Select(x => x.id));

            // It goes to the pack instead; taking the rings off removes their bonuses.
            Assert.True(unit.inventory.Add(third));
            Assert.True(unit.inventory.Contains(third));
            // RemoveAllItems empties both the equipment and the pack, and the bonuses go with the
            // rings.
            unit.RemoveAllItems();
            Assert.Equal(2, Value(unit.hero.statistics, StatisticsType.Strenght));
            Assert.Equal(10, Value(unit.creatures[0].statistics, StatisticsType.Health));
            Assert.False(unit.inventory.Contains(third));
        }

        [Fact]
        public void MonthlyCreatureGrowthAndTimedModifiers()
        {
            var wolf = Kind("Wolf", 2, CreatureTier.Tier2);
            var unit = Army();
            // The extra four footmen form their own stack and the wolves a third, as the counts
            // 10, 4, 3 below show.
            unit.AddCreature(unit.creatures[0].creatureData, 4, true);
            unit.AddCreature(wolf, 3, false);

            // The player's modifiers as the scene holds them: a growth that lasts and a short one.
            var container = new GameObject("Modifiers");
            // The container stays inactive until both modifiers are parented under it. When it is
            // activated it then finds both, which the count of 2 checks.
            container.SetActive(false);
            container.transform.SetParent(_player.transform);
            container.AddComponent<PlayerModifiersContainer>();
            var growth = new GameObject("Growth").AddComponent<UnitGrowthPlayerModifier>();
            // 40 days outlasts the 28-day month tested below.
            growth.duration = 40;
            growth.unitGrowthModifierValues = new List<UnitGrowthModifierValue>
            {
                new UnitGrowthModifierValue { creatureTier = CreatureTier.Tier1, growth = 5 },
                new UnitGrowthModifierValue { creatureTier = CreatureTier.Tier2, growth = 1 },
            };
            var blessing = new GameObject("Blessing").AddComponent<UnitGrowthPlayerModifier>();
            // A duration of 1 still lasts through two day ends, as the counts after each PassDays
            // show.
            blessing.duration = 1;
            blessing.unitGrowthModifierValues = new List<UnitGrowthModifierValue> { new UnitGrowthModifierValue { creatureTier = CreatureTier.Tier2, growth = 2 } };
            growth.transform.SetParent(container.transform);
            blessing.transform.SetParent(container.transform);
            container.SetActive(true);
            Assert.Equal(2, _player.PlayerModifiersContainer.modifiers.Count);
            var removals = 0;
            // Counts how often the blessing's destroy event fires; the event must fire exactly
            // once.
            blessing.playerModifierDestroy.AddListener(_ => removals++);

            // The short one lasts two day ends; a month ends after 28.
            PassDays(1);
            Assert.Equal(2, _player.PlayerModifiersContainer.modifiers.Count);
            PassDays(1);
            // After the second day end only the lasting growth remains in the list.
            Assert.Equal(new[] { growth }, _player.PlayerModifiersContainer.modifiers);
            // The frame end destroys it; it neither grows creatures nor is removed again.
            EngineLoop.RunFrame();
            // That makes 27 day ends in all, one short of the month, so no stack has grown yet.
            PassDays(25);
            Assert.Equal(new[] { 10, 4, 3 }, unit.creatures.Take(3).Select(x => x.count));
            PassDays(1);
            // At the 28th day end each footman stack gains 3 and the wolves gain 1. The expired
            // blessing's extra 2 for tier two is not added.
            Assert.Equal(new[] { 13, 7, 4 }, unit.creatures.Take(3).Select(x => x.count));
            Assert.Equal(1, removals);
        }
    }
}
