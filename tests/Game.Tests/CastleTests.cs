/*
 * Exercises one castle of the loaded World scene: building levels under a one-build-per-day limit
 * and per-level requirements, recruiting creatures and heroes, swapping the garrison with a
 * visiting hero, daily and weekly income, and the effects a hero gets on entering. Each test first
 * calls Load, which loads the scene and sets _owner and _castle, then Start, which appends
 * building data, adds gold and runs the first frame. This order is required because Start reads
 * the fields that Load sets, and buildings appended after the first frame would miss the castle's
 * start. Amounts are gold only, built through Cost and read through Gold. Every test ends by
 * asserting that the error log is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Castles of the World scene: the Krakow castle of the first player, given the extra
    /// buildings a test names, with both players human so no computer player acts meanwhile.
    /// </summary>
    public class CastleTests : EngineTest
    {
        /// <summary>
        /// Gold resource data for this test instance; every price and grant in the class is
        /// expressed in it.
        /// </summary>
        private readonly ResourceData _gold;
        /// <summary>
        /// Set by Load and null before it, so Start, Get, Away and WalkHeroInto must run after
        /// Load.
        /// </summary>
        private Castle _castle;
        private Player _owner;

        public CastleTests()
        {
            _gold = TestWorld.Data<ResourceData>("Gold");
            // The type is set so that inventories, which are indexed by resource type, file these
            // values as gold.
            _gold.resourceType = ResourceType.Gold;
        }

        /// <summary>
        /// The owner's current gold as read through the shared GoldOf helper; valid only once Load
        /// has set _owner.
        /// </summary>
        private float Gold => GoldOf(_owner);

        /// <summary>
        /// A price made only of the given amount of gold.
        /// </summary>
        private ResourceContainer Cost(float gold) => TestWorld.Price(_gold, gold);

        /// <summary>Loads the World scene, its players made human, before its first frame.</summary>
        private void Load()
        {
            LoadWorldScene();
            foreach (var player in GameManager.Instance.players)
            {
                player.playerData.isAi = false;
            }

            // The owner is always the first player, and the castle under test is the one
            // TestWorld.CastleOf assigns to that player.
            _owner = GameManager.Instance.players[0];
            _castle = TestWorld.CastleOf(_owner);
        }

        /// <summary>The castle holds these buildings besides its town hall; the first frame starts it.</summary>
        private void Start(float gold, params CastleBuildingData[] buildings)
        {
            // The data is appended, so the castle keeps its town hall and any buildings the scene
            // already gives it.
            _castle.CastleData.buildings.AddRange(buildings);
            // The gold lands before the first frame, so the amounts asserted later count from this
            // sum plus scene income.
            _owner.ResourceInventory.Add(new ResourceValue(gold, _gold));
            EngineLoop.RunFrame();
        }

        private T Get<T>(CastleBuildingType type) where T : CastleBuilding
        {
            // Matches on type whatever the level, so a building still at level 0 (not yet built)
            // is found too, as the market and barracks tests need.
            return _castle.GetBuildingByBuildingTypeIgnoreLevel<T>(type);
        }

        /// <summary>
        /// Five units off the castle in x and y; the tests show a hero placed here is no longer the
        /// castle's EntranceUnit.
        /// </summary>
        private Vector3 Away => _castle.transform.position + new Vector3(5, 5, 0);

        /// <summary>The owner's hero (in the scene it starts at the castle's gate) is moved to position.</summary>
        private Unit WalkHeroInto(Vector3 position)
        {
            var hero = _owner.GetUnits(false)[0];
            // The hero is teleported rather than walked, and the next frame is what lets the
            // castle notice the arrival or departure.
            hero.transform.position = position;
            EngineLoop.RunFrame();
            return hero;
        }

        [Fact]
        public void OpenTheCastleScreenAndEntryEffects()
        {
            // Created here so the assertions below can compare modifiers by reference.
            var wallModifier = ScriptableObject.CreateInstance<DefenceWallModifier>();
            var lifeSteal = ScriptableObject.CreateInstance<Game.Battle.BattleUnits.Modifiers.Skills.LifeSteal>();
            Load();
            // No gold, plus a wall and a unit-modifier building, each starting at level 1 with one
            // free level.
            Start(0,
                TestWorld.CastleBuilding<WallCastleBuildingData>(CastleBuildingType.Wall, "wallCastleBuildingLevelData", 1,
                    new WallCastleBuildingLevelData { cost = Cost(0), defenceWallModifier = wallModifier }),
                TestWorld.CastleBuilding<UnitModifierCastleBuildingData>(CastleBuildingType.UnitModifier, "unitModifierCastleBuildingLevelDatas", 1,
                    new UnitModifierCastleBuildingLevelData { cost = Cost(0), battleUnitModifiers = new List<BattleUnitModifier> { lifeSteal } }));

            // The owner clicks the castle with no visitor at it: the castle screen opens.
            var hero = WalkHeroInto(Away);
            // Simulates the owner's click on the castle while the hero stands at Away, so the gate
            // is empty.
            _castle.BaseWorldObject.mouseUp.Invoke(_owner);
            Assert.Equal(GameState.Castle, GameManager.Instance.currentGameState);
            Assert.True(Object.FindObjectOfType<UI.World.BuildingsViews.CastleViews.CastleView>(true).gameObject.activeSelf);
            Assert.True(CastleManager.Instance.castleCamera.gameObject.activeSelf);
            // Closing the view must return the game to World state and hide the castle camera.
            Object.FindObjectOfType<UI.World.BuildingsViews.CastleViews.CastleView>(true).Close();
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.False(CastleManager.Instance.castleCamera.gameObject.activeSelf);

            // A hero walking in gets the wall and the castle's modifiers; leaving drops the wall.
            WalkHeroInto(_castle.transform.position);
            // Entering at the castle's position makes the hero the EntranceUnit.
            Assert.Same(hero, _castle.EntranceUnit);
            // Exactly one wall modifier: entering adds it once and does not stack it.
            Assert.Equal(new BattleUnitModifier[] { wallModifier }, hero.battleUnitModifiers.OfType<DefenceWallModifier>());
            Assert.Contains(lifeSteal, hero.battleUnitModifiers);
            WalkHeroInto(Away);
            Assert.Null(_castle.EntranceUnit);
            // Leaving removes only the wall modifier; the castle's unit modifier stays on the
            // hero.
            Assert.DoesNotContain(wallModifier, hero.battleUnitModifiers);
            Assert.Contains(lifeSteal, hero.battleUnitModifiers);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void BuildACastleBuildingOncePerDay()
        {
            // The wall starts at level 0, with levels costing 300 and 2000; the market's first
            // level costs 100 and needs wall level 1.
            var wall = TestWorld.CastleBuilding<WallCastleBuildingData>(CastleBuildingType.Wall, "wallCastleBuildingLevelData", 0,
                new WallCastleBuildingLevelData { cost = Cost(300) }, new WallCastleBuildingLevelData { cost = Cost(2000) });
            var market = TestWorld.CastleBuilding<MarketCastleBuildingData>(CastleBuildingType.Market, "marketCastleBuildingLevelData", 0,
                new MarketCastleBuildingLevelData
                {
                    cost = Cost(100),
                    castleBuildingRequirements = new List<CastleBuildingRequirement> { new CastleBuildingRequirement { castleBuildingType = CastleBuildingType.Wall, level = 1 } }
                });
            Load();
            // 450 gold, which is enough for the wall (300) and, on a later day, the market.
            Start(450, wall, market);
            var marketBuilding = Get<MarketCastleBuilding>(CastleBuildingType.Market);
            // The wall is still at level 0, so the market's requirement blocks it.
            Assert.False(marketBuilding.CanBuild());

            // The computer's entry: by data.
            _castle.Build(wall);
            // 450 - 300 leaves 150, and the castle's Level rises to 2 with this build.
            Assert.Equal(1, Get<WallCastleBuilding>(CastleBuildingType.Wall).GetLevel());
            Assert.Equal(150, Gold);
            Assert.Equal(2, _castle.Level);

            // The wall requirement is met, but the day's build is used.
            Assert.True(marketBuilding.CanBuild());
            marketBuilding.Build();
            Assert.Equal(0, marketBuilding.GetLevel());

            PassDays(1);
            // 150 plus the town hall's 500 a day gives 650.
            Assert.Equal(650, Gold);
            marketBuilding.Build();
            Assert.Equal(1, marketBuilding.GetLevel());
            // 650 - 100 leaves 550.
            Assert.Equal(550, Gold);

            // Too poor for the wall's next level, and a new day changes nothing else.
            PassDays(1);
            _castle.Build(wall);
            // The wall's second level costs 2000 against 1050 (550 + 500), so nothing is built and
            // no gold is taken.
            Assert.Equal(1, Get<WallCastleBuilding>(CastleBuildingType.Wall).GetLevel());
            Assert.Equal(1050, Gold);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void AnUpgradeWaitsForTheNextLevelsRequirements()
        {
            // The market starts at level 1; only its level-2 data carries the wall requirement.
            var market = TestWorld.CastleBuilding<MarketCastleBuildingData>(CastleBuildingType.Market, "marketCastleBuildingLevelData", 1,
                new MarketCastleBuildingLevelData { cost = Cost(0) },
                new MarketCastleBuildingLevelData
                {
                    cost = Cost(0),
                    castleBuildingRequirements = new List<CastleBuildingRequirement> { new CastleBuildingRequirement { castleBuildingType = CastleBuildingType.Wall, level = 1 } }
                });
            var wall = TestWorld.CastleBuilding<WallCastleBuildingData>(CastleBuildingType.Wall, "wallCastleBuildingLevelData", 0,
                new WallCastleBuildingLevelData { cost = Cost(0) });
            Load();
            Start(0, market, wall);

            // Level 2 needs the wall, which level 1 did not.
            var marketBuilding = Get<MarketCastleBuilding>(CastleBuildingType.Market);
            // This attempt fails on the requirement while the wall is at 0; the wall is still
            // built the same day, so a failed attempt does not use up the day's build.
            marketBuilding.Build();
            Assert.Equal(1, marketBuilding.GetLevel());
            _castle.Build(wall);
            PassDays(1);
            marketBuilding.Build();
            // One day later, with the wall at level 1, the market reaches level 2.
            Assert.Equal(2, marketBuilding.GetLevel());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void RecruitCreaturesInACastleAndWeeklyGrowth()
        {
            Load();
            var footman = _owner.GetUnits(false)[0].creatures[0].creatureData;
            // A copy of the hero's first creature data, renamed and priced at 50, so pikemen can
            // be counted apart from footmen.
            var pikeman = Object.Instantiate(footman);
            pikeman.creatureName = "Pikeman";
            pikeman.cost = Cost(50);
            // The barracks starts at level 0 (level 1 costs 100 and gives 5 a week); the
            // extra-growth building at level 1 adds 2 a week to that barracks.
            Start(1000,
                TestWorld.CastleBuilding<CreatureBarracksBuildingData>(CastleBuildingType.CreatureBarracks1, "creaturesLevelData", 0,
                    new CreatureBarracksBuildingLevelData { cost = Cost(100), creatureData = pikeman, unitsPerWeek = 5 }),
                TestWorld.CastleBuilding<ExtraCreatureGrowCastleBuildingData>(CastleBuildingType.ExtraCreatureGrow, "creaturesLevelData", 1,
                    new ExtraCreatureGrowCastleBuildingLevelData
                    {
                        cost = Cost(0),
                        extraCreatureGrows = new List<ExtraCreatureGrow> { new ExtraCreatureGrow { castleBuildingType = CastleBuildingType.CreatureBarracks1, unitsPerWeek = 2 } }
                    }));
            var barracks = Get<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1);
            // The barracks is still unbuilt, so buying does nothing.
            barracks.BuyUnits(1);
            Assert.Equal(0, TestWorld.Count(_castle.DefendingUnit, "Pikeman"));

            // Building it brings a week's stock; a request above the stock is cut to it.
            barracks.Build();
            // The 5 units per week plus the 2 extra give a stock of 7, available at once.
            Assert.Equal(7, barracks.Count());
            barracks.BuyUnits(10);
            // Asking for 10 buys the 7 in stock at 7 × 50 = 350, and gold goes 1000 - 100 - 350 =
            // 550.
            Assert.Equal(7, TestWorld.Count(_castle.DefendingUnit, "Pikeman"));
            // The garrison's 3 wolves from the scene are untouched by recruiting.
            Assert.Equal(3, TestWorld.Count(_castle.DefendingUnit, "Wolf"));
            Assert.Equal(900 - 350, Gold);
            Assert.Equal(0, barracks.Count());

            // A week later the stock has grown; "as many as possible" is cut to what the gold pays.
            PassDays(7);
            Assert.Equal(7, barracks.Count());
            // Leaves the owner exactly 120 gold.
            _owner.ResourceInventory.Remove(new ResourceValue(Gold - 120, _gold));
            // -1 asks for as many as possible: 120 / 50 pays for 2 pikemen (100), leaving 20 gold,
            // a stock of 5 and a garrison of 7 + 2 = 9.
            barracks.BuyUnits(-1);
            Assert.Equal(9, TestWorld.Count(_castle.DefendingUnit, "Pikeman"));
            Assert.Equal(20, Gold);
            Assert.Equal(5, barracks.Count());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void RecruitAHeroInACastle()
        {
            Load();
            // A copy of the existing hero's data, made distinct by id 7 and a cost of 2500.
            var known = Object.Instantiate(_owner.GetUnits(false)[0].unitData);
            known.id = 7;
            known.cost = Cost(2500);
            var second = Object.Instantiate(known);
            second.id = 8;
            Start(3000, TestWorld.CastleBuilding<HeroBarracksBuildingData>(CastleBuildingType.HeroBarracks, "heroLevelData", 1,
                new HeroBarracksBuildingLevelData { cost = Cost(0), units = new List<UnitData> { known, second } }));
            // Clears the gate so the recruit can take the entrance slot.
            WalkHeroInto(Away);
            var barracks = Get<HeroBarracksBuilding>(CastleBuildingType.HeroBarracks);
            Assert.Equal(2, barracks.GetUnitsToRecruit().Count);

            barracks.Recruit(known);
            // 3000 - 2500 leaves 500.
            Assert.Equal(500, Gold);
            var recruit = _castle.EntranceUnit;
            Assert.Same(known, recruit.unitData);
            Assert.True(recruit.IsActive());
            Assert.Same(_owner, recruit.Player);
            Assert.Contains(recruit, _owner.GetUnits());
            // A recruited hero is removed from the barracks offer.
            Assert.Equal(new[] { second }, barracks.GetUnitsToRecruit().ToArray());

            // Too poor for the second.
            barracks.Recruit(second);
            Assert.Equal(500, Gold);
            // 500 cannot pay 2500, so the owner still has only the original hero and the recruit.
            Assert.Equal(2, _owner.GetUnits(false).Count);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void SwapGarrisonAndVisitor()
        {
            Load();
            // No extra buildings; the castle starts with its scene garrison, a heroless defender
            // holding 3 wolves.
            Start(0);
            var baseDefender = _castle.DefendingUnit;
            var hero = WalkHeroInto(_castle.transform.position);

            // The visitor takes the heroless garrison's wolves and becomes the garrison, hidden.
            _castle.SwapHeroes();
            // After the swap the hero is the garrison, parented under the castle and inactive,
            // with its 20 footmen plus the 3 wolves it took.
            Assert.Same(hero, _castle.DefendingUnit);
            Assert.Null(_castle.EntranceUnit);
            Assert.False(hero.IsActive());
            Assert.Same(_castle.transform, hero.transform.parent);
            Assert.Equal(new[] { 20, 3 }, new[] { TestWorld.Count(hero, "Footman"), TestWorld.Count(hero, "Wolf") });

            // Out again: shown at the gate; the garrison falls back to the emptied base defender.
            _castle.SwapHeroes();
            Assert.Same(hero, _castle.EntranceUnit);
            Assert.True(hero.IsActive());
            // The defender slot returns to the original heroless unit, which is now empty.
            Assert.Same(baseDefender, _castle.DefendingUnit);

            // The garrison takes the visitor's stacks but leaves it one; the visitor takes all back.
            _castle.MoveUintsToDefendingUnit();
            // The garrison takes the 20 footmen but leaves the visitor its wolf stack, so the
            // visitor is never emptied.
            Assert.Equal(new[] { 20, 0 }, new[] { TestWorld.Count(baseDefender, "Footman"), TestWorld.Count(baseDefender, "Wolf") });
            Assert.Equal(new[] { 0, 3 }, new[] { TestWorld.Count(hero, "Footman"), TestWorld.Count(hero, "Wolf") });
            _castle.MoveUintsToEntranceUnit();
            Assert.Equal(new[] { 20, 3 }, new[] { TestWorld.Count(hero, "Footman"), TestWorld.Count(hero, "Wolf") });
            // Moving everything back leaves every slot of the base defender null.
            Assert.All(baseDefender.creatures, Assert.Null);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CastleIncomeFromTownHallAndMine()
        {
            Load();
            // The mine starts at level 0; its level 1 costs 200 and pays 50 a day and 1000 a week.
            Start(200, TestWorld.CastleBuilding<MineCastleBuildingData>(CastleBuildingType.Mine, "mineLevelData", 0,
                new MineCastleBuildingLevelData { cost = Cost(200), resourcesPerDay = Cost(50), resourcesPerWeek = Cost(1000) }));
            PassDays(1);
            // 200 plus the town hall's 500.
            Assert.Equal(700, Gold);

            Get<MineCastleBuilding>(CastleBuildingType.Mine).Build();
            // 700 - 200 for the mine.
            Assert.Equal(500, Gold);
            PassDays(1);
            // 500 + 500 from the town hall + 50 from the mine = 1050.
            Assert.Equal(1050, Gold);
            PassDays(5);
            // Five more days at 550 each, with the mine's 1000 weekly payment falling once within
            // them: 1050 + 2750 + 1000 = 4800.
            Assert.Equal(1050 + 5 * 550 + 1000, Gold);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void AMineStartingAtLevelTwoPaysAtTheDayEnd()
        {
            Load();
            // The mine starts at level 2, whose data pays 50 a day against level 1's 10.
            Start(0, TestWorld.CastleBuilding<MineCastleBuildingData>(CastleBuildingType.Mine, "mineLevelData", 2,
                new MineCastleBuildingLevelData { cost = Cost(0), resourcesPerDay = Cost(10), resourcesPerWeek = Cost(0) },
                new MineCastleBuildingLevelData { cost = Cost(0), resourcesPerDay = Cost(50), resourcesPerWeek = Cost(0) }));
            PassDays(1);
            // 500 from the town hall + 50 = 550, which shows that the level-2 data is what pays.
            Assert.Equal(550, Gold);
            Assert.Equal("", Errors);
        }

    }
}
