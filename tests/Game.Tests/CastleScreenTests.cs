/*
 * Exercises the map building windows and the castle screen of the World scene. Each panel is built
 * in code with View, Wire and Prefab, so its serialized fields are filled the way the inspector
 * would fill them. The tests then press the panels' buttons and read text back by field name. The
 * constructor takes the human castle and the hero's first creature type and fixes that creature's
 * price at 10 gold. Start appends buildings to the castle data, runs Init again, sets the owner's
 * gold and runs a frame. Most expected numbers follow from the 10-gold footman; for example, 35
 * gold buys three.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Buildings.RewardBuildings;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Rewards;
using TMPro;
using UI.RequirementViews;
using UI.World;
using UI.World.BuildingsViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.TownHallViews;
using Game.World.Buildings.ResourceBuildings;
using UI.World.BuildingsViews.CastleViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UI.World.BuildingsViews.CastleViews.Overview;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.HeroBarracksViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.BuildingsViews.CastleViews.Units;
using UI.World.BuildingsViews.CreatureBarracksWorldBuildingViews;
using UI.World.BuildingsViews.RewardsBuildingViews;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.ViewSetup;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    /// <summary>
    /// Map building windows and the castle screen's panels in the host's World
    /// scene, wired as the scene's inspector would and driven through their buttons.
    /// </summary>
    public class CastleScreenTests : WorldMapSetup
    {
        /// <summary>
        /// Shared by every test in the class. Tests change the footman's cost and the castle's
        /// building list, so each test builds on the state the constructor leaves.
        /// </summary>
        private readonly Castle _castle;
        private readonly CreatureData _footman;

        public CastleScreenTests()
        {
            _castle = TestWorld.CastleOf(Human);
            _footman = HumanHero.creatures[0].creatureData;
            // Every gold figure below derives from this price. For example, 200 gold less a
            // 100-gold dwelling leaves 100, and three footmen then leave 70.
            _footman.cost = InGold(10);
        }

        /// <summary>
        /// A price that contains gold only, built through TestWorld.Price.
        /// </summary>
        private ResourceContainer InGold(float amount) => TestWorld.Price(Gold, amount);

        /// <summary>A row of the recruit-all view, with its cost template.</summary>
        private static RecruitUnitView RecruitRow(RecruitUnitViews all)
        {
            // View creates the row under the recruit-all view and fills the named child fields.
            // The cost item template is a prefab reference, so it is set separately.
            var row = View<RecruitUnitView>(all.transform, "icon", "unitName", "slider", "unitsCountText", "unitsAvailableText", "totalCostTarget");
            TestWorld.Set(row, "unitCostViewPrefab", Prefab<ResourceCostItemView>("bg", "icon", "count"));
            return row;
        }

        /// <summary>A recruit panel's cost, statistics and skills, with their item templates.</summary>
        private static void RecruitPanels(Component view)
        {
            // Used by both the castle dwelling panel and the map dwelling window, so their cost,
            // statistics and skill lists have templates to instantiate.
            TestWorld.Set(view, "unitCostViewPrefab", Prefab<ResourceCostItemView>("bg", "icon", "count"));
            TestWorld.Set(TestWorld.Get<StatisticsView>(view, "statisticsView"), "prefab", Prefab<StatisticsValueView>("valueText"));
            var skills = TestWorld.Get<RecruitUnitSkillPanelView>(view, "recruitUnitSkillPanelView");
            Wire(skills, "targetTransform");
            TestWorld.Set(skills, "recruitUnitSkillViewPrefab", Prefab<RecruitUnitSkillView>("icon"));
        }

        /// <summary>
        /// A dwelling with a single level that gives 6 footmen a week and costs 100 gold to build.
        /// With startLevel 0 the dwelling still has to be built; with 1 it already stands.
        /// </summary>
        private CreatureBarracksBuildingData Dwelling(CastleBuildingType type, int startLevel) =>
            TestWorld.CastleBuilding<CreatureBarracksBuildingData>(type, "creaturesLevelData", startLevel,
                new CreatureBarracksBuildingLevelData { creatureData = _footman, unitsPerWeek = 6, cost = InGold(100) });

        /// <summary>The castle is set up again with these buildings added, and the owner given gold.</summary>
        private void Start(float gold, params CastleBuildingData[] buildings)
        {
            // The new buildings go into the castle's data, and Init is run over that data again so
            // the castle holds them.
            _castle.CastleData.buildings.AddRange(buildings);
            _castle.Init(_castle.CastleData);
            SetGold(Human, gold);
            // A frame runs so the new buildings and the new gold are in place before the test
            // acts.
            EngineLoop.RunFrame();
        }

        private static Transform Screen => CastleView.Instance.transform;

        /// <summary>The castle screen's building panels, as the scene holds them under the CastleView.</summary>
        private static CastleBuildingsViewsManager BuildingViews()
        {
            // Reuses the scene's panel manager even if it is inactive. A new one is created under
            // the castle view only when the scene has none.
            var panels = Screen.GetComponentInChildren<CastleBuildingsViewsManager>(true);
            return panels != null ? panels : Ui("CastleBuildingViews", Screen).AddComponent<CastleBuildingsViewsManager>();
        }

        /// <summary>A dwelling's recruit panel of type among the building panels.</summary>
        private static CreatureBarracksView Kennel(CastleBuildingType type)
        {
            // Each call adds a new recruit panel under the building panels, so a test calls it
            // once per building type.
            var kennel = View<CreatureBarracksView>(BuildingViews().transform, "title", "unitImage", "slider", "toRecruitText",
                "availableText", "growthText", "costTarget", "totalCostTarget", "statisticsView", "recruitUnitSkillPanelView");
            kennel.castleBuildingType = type;
            RecruitPanels(kennel);
            return kennel;
        }

        /// <summary>
        /// Counts the garrison's footmen across all its stacks and skips empty slots, so recruits
        /// merged into an existing stack are still counted.
        /// </summary>
        private int Garrison => _castle.DefendingUnit.creatures.Where(x => x != null && x.creatureData == _footman).Sum(x => x.count);

        [Fact]
        public void RewardBuilding_HumanPicksTwoOfThreeRewardsAndTakesThem()
        {
            // One experience reward of 30 and two gold rewards of 40 and 4.6. At most one
            // experience reward and two resource rewards may be taken.
            var rewards = new RewardsContainer
            {
                expRewards = new List<ExpReward> { new ExpReward { experience = 30 } },
                resourceRewards = new List<ResourceReward>
                {
                    new ResourceReward { resourceValue = new ResourceValue(40, Gold) },
                    new ResourceReward { resourceValue = new ResourceValue(4.6f, Gold) }
                },
                artifactRewards = new List<ArtifactReward>(),
                takeExpRewards = 1,
                takeResourceRewards = 2,
            };
            var chest = Place<RewardBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "rewardsContainer", rewards);
                // Two selection points let two tiles be picked at the same time.
                x.selectionPoints = 2;
            });
            // The scene holds exactly one rewards window, which is found even while inactive.
            var view = UnityEngine.Object.FindObjectsOfType<RewardsBuildingView>(true).Single();
            Wire(view, "title", "description", "rewardsContainer");
            TestWorld.Set(view, "rewardViewPrefab", Prefab<RewardView>("reawardImage", "bgImage", "bgcCountImage", "rewardCount"));
            var message = View<SelectRewardMsgView>(null, false, "countText");
            var gold = GoldOf(Human);

            Click(HumanHero, chest);
            Assert.True(view.gameObject.activeSelf);
            var tiles = view.GetComponentsInChildren<RewardView>();
            // The 4.6 gold tile shows "5", so amounts are rounded for display while the amount
            // paid stays 4.6. The strings sort ordinally, which is why "5" comes last.
            Assert.Equal(new[] { "30", "40", "5" }, tiles.Select(x => Text(x, "rewardCount")).OrderBy(x => x));
            Assert.All(tiles, x => Assert.False(x.IsSelected));
            Assert.Equal("RewardBuilding", Text(view, "title"));

            // One of two picks made (unpicking gives a point back): taking is refused with the one still to choose.
            tiles[0].Select();
            // Selecting the same tile twice unpicks it and returns the point, which leaves one
            // pick made.
            tiles[1].Select();
            tiles[1].Select();
            Assert.False(tiles[1].IsSelected);
            // With one point unspent, TakeRewards keeps the window open and shows the message with
            // the count 1.
            view.TakeRewards();
            Assert.True(view.gameObject.activeSelf);
            Assert.True(message.gameObject.activeSelf);
            Assert.Equal("1", Text(message, "countText"));

            // A third pick drops the oldest (the experience); the two gold rewards are taken.
            tiles[1].Select();
            tiles[2].Select();
            // Picking a third tile while two are chosen drops the oldest pick, tile 0, the
            // experience reward.
            Assert.False(tiles[0].IsSelected);
            view.TakeRewards();
            Assert.False(view.gameObject.activeSelf);
            // 40 + 4.6 = 44.6 gold is added, compared to three decimals. The experience tile was
            // dropped, so the hero's experience stays 0.
            Assert.Equal(gold + 44.6f, GoldOf(Human), 3);
            Assert.Equal(0f, HumanHero.hero.experience);
            Assert.True(chest.isEmpty);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MapDwelling_HumanRecruitsWhatTheGoldPaysThroughTheWindow()
        {
            // A map dwelling that offers five 10-gold footmen a week.
            var dwelling = Place<CreatureBarracksWorldBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "unitsPerWeek", 5);
                TestWorld.Set(x, "creatureData", _footman);
            });
            var view = UnityEngine.Object.FindObjectsOfType<CreatureBarracksWorldBuildingView>(true).Single();
            Wire(view, "title", "unitImage", "slider", "toRecruitText", "availableText", "growthText", "costTarget",
                "totalCostTarget", "statisticsView", "recruitUnitSkillPanelView");
            RecruitPanels(view);
            var slider = TestWorld.Get<Slider>(view, "slider");
            // The test subscribes SliderOnValueChange itself, as the inspector would, so setting
            // the slider's value refreshes the window.
            slider.onValueChanged.AddListener(_ => view.SliderOnValueChange());
            // 35 gold pays for floor(35 / 10) = 3 footmen.
            SetGold(Human, 35);
            var footmen = HumanHero.creatures[0].count;

            Click(HumanHero, dwelling);
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("5", Text(view, "availableText"));
            Assert.Equal("5/week", Text(view, "growthText"));

            // Five wanted, three paid for: the slider is cut to 3 and the total shows their price.
            slider.value = 5;
            // The handler clamps the slider from the 5 wanted down to the 3 that can be paid for.
            Assert.Equal(3, slider.value);
            Assert.Equal("3", Text(view, "toRecruitText"));
            var total = TestWorld.Get<RectTransform>(view, "totalCostTarget").GetComponentInChildren<ResourceCostItemView>();
            Assert.Equal("30", Text(total, "count"));
            // AddClick pays 30 of the 35 gold, leaving 5, and adds three to the hero's first
            // stack.
            view.AddClick();
            Assert.Equal(footmen + 3, HumanHero.creatures[0].count);
            Assert.Equal(5f, GoldOf(Human));
            // Availability drops from 5 to 2, and the slider's maximum follows it.
            Assert.Equal("2", Text(view, "availableText"));
            Assert.Equal(2, slider.maxValue);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CastleScreen_RightPanelBuildingsOfThisCastleAndButtonsFollowTheDwelling()
        {
            // 200 gold and a dwelling that has not been built yet.
            Start(200, Dwelling(CastleBuildingType.CreatureBarracks1, 0));
            var calendar = View<CastleRightPanelView>(Screen, "yearText", "monthText", "weekText", "image");
            // Two building views are named after castles. Opening this castle is expected to
            // activate only the one named like it.
            var krakow = Ui("Krakow", Screen).AddComponent<CastleBuildingsView>();
            var boston = Ui("Boston", Screen).AddComponent<CastleBuildingsView>();
            var building = Ui("KennelBuilding", krakow.transform);
            building.AddComponent<Image>();
            // The button stands for the dwelling in the castle picture and stays hidden while that
            // building does not exist.
            var button = building.AddComponent<CastleBuildingButton>();
            button.castleBuildingType = CastleBuildingType.CreatureBarracks1;
            var kennel = Kennel(CastleBuildingType.CreatureBarracks1);
            var recruit = Ui("RecruitButton", Screen);
            var multi = recruit.AddComponent<Testowe.MultiImageButton>();
            // This button depends on the dwelling's panel and starts out disabled.
            recruit.AddComponent<CastleBuildingDependentButton>().castleBuildingViews = new List<CastleBuildingView> { kennel };
            // Day 3 makes the calendar image fill 3/7.
            TurnManager.Instance.day = 3;

            _castle.Open(null);
            EngineLoop.RunFrame();
            var turns = TurnManager.Instance;
            Assert.Equal(new[] { "Y: " + turns.year, "M: " + turns.month, "W: " + turns.week },
                new[] { calendar.yearText.text, calendar.monthText.text, calendar.weekText.text });
            // The fill is the day divided by 7, compared to three decimals.
            Assert.Equal(3f / 7, calendar.image.fillAmount, 3);
            Assert.True(krakow.gameObject.activeSelf);
            Assert.False(boston.gameObject.activeSelf);
            Assert.False(building.activeSelf);
            Assert.False(multi.enabled);

            // Once built, the dwelling shows in the castle; a left click opens its panel.
            _castle.GetBuildingByBuildingTypeIgnoreLevel<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1).Build();
            Assert.True(building.activeSelf);
            // Pointer() supplies the click event; clicking opens the panel of the matching
            // building type.
            button.OnPointerClick(Pointer());
            Assert.True(kennel.gameObject.activeSelf);
            EngineLoop.RunFrame();
            // The dependent button is enabled only after a frame has passed with the panel open.
            Assert.True(multi.enabled);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void BuildingVisit_OwnersClickShowsTheDefaultWindow()
        {
            // The scene holds exactly one default window and one resource building.
            var view = Object.FindObjectsOfType<DefaultBuildingView>(true).Single();
            var mine = Object.FindObjectsOfType<ResourceBuilding>().Single();
            mine.buildingData.description = "Gives gold";

            // Opening with no unit still shows the default window, filled with the building's name
            // and description.
            mine.Open(null);

            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("Gold mine", Text(view, "title"));
            Assert.Equal("Gives gold", Text(view, "description"));
        }

        [Fact]
        public void TownHall_BuildsADwellingWhoseCreaturesAreRecruited()
        {
            Start(200, Dwelling(CastleBuildingType.CreatureBarracks1, 0));
            var panels = BuildingViews();
            // The town hall panel lists one tile per castle building from this prefab, and the buy
            // dialog sits under it.
            var townHall = View<TownHallView>(panels.transform, "targetTransform");
            townHall.castleBuildingType = CastleBuildingType.TownHall;
            TestWorld.Set(townHall, "townHallCastleBuildingViewPrefab", Prefab<TownHallCastleBuildingView>("icon", "backGround", "buildingName"));
            var buy = View<CastleBuildingBuyView>(townHall.transform, "image", "buildingNameText", "buildingDescription",
                "buildingLevelText", "buyButton", "resourceCostsTransform", "requirementsTransform");
            TestWorld.Set(buy, "resourceCostItemViewPrefab", Prefab<ResourceCostItemView>("bg", "icon", "count"));
            TestWorld.Set(buy, "requirementViewPrefab", Prefab<RequirementView>("icon", "text"));
            var kennel = Kennel(CastleBuildingType.CreatureBarracks1);
            EngineLoop.RunFrame();

            _castle.Open(null);
            Assert.True(CastleView.Instance.gameObject.activeSelf);
            Assert.Equal(GameState.Castle, GameManager.Instance.currentGameState);

            // Town hall: a tile per building; the dwelling's tile opens its buy dialog.
            panels.Open(CastleBuildingType.TownHall);
            Assert.True(townHall.gameObject.activeSelf);
            var tiles = townHall.GetComponentsInChildren<TownHallCastleBuildingView>();
            // Tiles follow the castle's building order: the town hall first, then the added
            // dwelling.
            Assert.Equal(new[] { "Town hall", "CreatureBarracks1" }, tiles.Select(x => Text(x, "buildingName")));
            panels.Open(CastleBuildingType.CreatureBarracks1);
            // Asking for the dwelling's panel before it is built does not open it.
            Assert.False(kennel.gameObject.activeSelf);
            tiles[1].OnPointerClick(Pointer());
            // "0/1" means level 0 of the dwelling's single level. The 200 gold covers its 100
            // cost, so buying is allowed.
            Assert.Equal("0/1", Text(buy, "buildingLevelText"));
            Assert.True(TestWorld.Get<Button>(buy, "buyButton").interactable);
            // Closed and opened again, the dialog lists the dwelling's cost once.
            buy.Close();
            tiles[1].OnPointerClick(Pointer());
            EngineLoop.RunFrame();
            // After reopening and a frame, only one cost item is left under
            // resourceCostsTransform, so costs do not pile up.
            Assert.Single(TestWorld.Get<RectTransform>(buy, "resourceCostsTransform").GetComponentsInChildren<ResourceCostItemView>());
            buy.Build();
            Assert.False(buy.gameObject.activeSelf);
            // Building pays 100 of the 200 gold, and the dwelling then reports 6, its weekly
            // count.
            Assert.Equal(100f, GoldOf(Human));
            Assert.Equal(6, _castle.GetBuildingByBuildingType<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1).Count());

            // The dwelling now opens; three footmen are recruited into the garrison.
            panels.Open(CastleBuildingType.CreatureBarracks1);
            Assert.True(kennel.gameObject.activeSelf);
            Assert.Equal("6", Text(kennel, "availableText"));
            var garrison = Garrison;
            // Three footmen at 10 gold take the gold from 100 to 70 and availability from 6 to 3.
            TestWorld.Get<Slider>(kennel, "slider").value = 3;
            kennel.AddClick();
            Assert.Equal(garrison + 3, Garrison);
            Assert.Equal(70f, GoldOf(Human));
            Assert.Equal("3", Text(kennel, "availableText"));

            // Closed and opened again, the panel lists the footman's cost once.
            kennel.Close();
            panels.Open(CastleBuildingType.CreatureBarracks1);
            EngineLoop.RunFrame();
            // As with the buy dialog, reopening leaves a single cost item under costTarget.
            Assert.Single(TestWorld.Get<RectTransform>(kennel, "costTarget").GetComponentsInChildren<ResourceCostItemView>());

            CastleView.Instance.Close();
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            EngineLoop.RunFrame();
            // Only UI stack traces are ruled out here, so errors from other namespaces do not fail
            // this test.
            Assert.DoesNotContain("at UI.", Errors);
        }

        [Fact]
        public void CastleOverview_ShowsIncomeAndDwellingsAndSwitchesToAnotherOwnCastle()
        {
            // No gold, a dwelling already built, and a mine that gives 1000 gold a week and 50 a
            // day.
            Start(0, Dwelling(CastleBuildingType.CreatureBarracks1, 1),
                TestWorld.CastleBuilding<MineCastleBuildingData>(CastleBuildingType.Mine, "mineLevelData", 1,
                    new MineCastleBuildingLevelData { cost = InGold(0), resourcesPerWeek = InGold(1000), resourcesPerDay = InGold(50) }));
            var overview = View<CastleOverview>(Screen, "cityName", "cityImage", "resourceIncomeImage", "resourceIncomeText",
                "mineIncomeImage1", "mineIncomeText1", "mineIncomeImage2", "mineIncomeText2");
            // Two buy slots are created; only the first has a dwelling behind it.
            overview.buyUnitViews = Enumerable.Range(0, 2).Select(_ => View<BuyUnitView>(overview.transform, "bgImg", "icon", "unitsCountText")).ToList();
            var kennel = Kennel(CastleBuildingType.CreatureBarracks1);
            var list = View<CastleOverviewListView>(Screen, "targetTransform");
            list.prefab = Prefab<CastleOverviewListViewItem>("icon", "castleName");
            var boston = TestWorld.CastleOf(Computer);
            // The computer's castle is handed to the human, so the castle list has a second castle
            // of its own.
            Human.AddCastle(boston);

            _castle.Open(null);
            Assert.Equal("Krakow", overview.cityName.text);
            Assert.Equal("+500", overview.resourceIncomeText.text);
            Assert.Equal(new[] { "+1000/week", "+50/day" }, new[] { overview.mineIncomeText1.text, overview.mineIncomeText2.text });
            // The first slot shows 6 with (0) after it; the second slot, with no dwelling behind
            // it, is blank.
            Assert.Equal(new[] { "+6(0)", "" }, overview.buyUnitViews.Select(x => x.unitsCountText.text));
            // BuyAllUnits opens the dwelling's recruit panel.
            overview.BuyAllUnits();
            Assert.True(kennel.gameObject.activeSelf);

            // The castle list names both castles; choosing the second refills the screen for it.
            list.Open();
            var items = list.GetComponentsInChildren<CastleOverviewListViewItem>();
            Assert.Equal(new[] { "Krakow", "Boston" }, items.Select(x => x.castleName.text));
            // Opening the second castle refills the overview. That castle has no mine, so the
            // first mine income line hides.
            items[1].OpenCastle();
            Assert.Equal("Boston", overview.cityName.text);
            Assert.False(overview.mineIncomeText1.gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CastleOverview_ShowsTheTownHallsSecondIncomeWithoutAMine()
        {
            var income = InGold(500);
            // The town hall's weekly income is 500 gold plus 5 wood. The scene's own town hall is
            // removed first, so this one is the only town hall.
            TestWorld.Get<List<ResourceValue>>(income, "values").Add(new ResourceValue(5, GameData.Instance.resourcesGameInfo[ResourceType.Wood]));
            _castle.CastleData.buildings.RemoveAll(x => x.CastleBuildingType == CastleBuildingType.TownHall);
            Start(0, TestWorld.CastleBuilding<TownHallBuildingData>(CastleBuildingType.TownHall, "townHallLevelData", 1,
                new TownHallBuildingLevelData { resourcesPerWeek = income }));
            var overview = View<CastleOverview>(Screen, "cityName", "cityImage", "resourceIncomeImage", "resourceIncomeText",
                "mineIncomeImage1", "mineIncomeText1", "mineIncomeImage2", "mineIncomeText2");
            overview.buyUnitViews = new List<BuyUnitView> { View<BuyUnitView>(overview.transform, "bgImg", "icon", "unitsCountText") };

            _castle.Open(null);
            // The gold goes to the main income text. The wood takes the first mine line, which
            // shows even though there is no mine.
            Assert.Equal("+500", overview.resourceIncomeText.text);
            Assert.True(overview.mineIncomeText1.gameObject.activeSelf);
            Assert.Equal("+5/week", overview.mineIncomeText1.text);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void RecruitAllAndCreatureInfo_ShowEveryDwellingAndBuyFromOne()
        {
            // 135 gold and two unbuilt dwellings. Building the first pays its 100, leaving 35.
            Start(135, Dwelling(CastleBuildingType.CreatureBarracks1, 0), Dwelling(CastleBuildingType.CreatureBarracks2, 0));
            _castle.GetBuildingByBuildingTypeIgnoreLevel<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1).Build();
            var all = View<RecruitUnitViews>(Screen);
            var rows = Enumerable.Range(0, 2).Select(_ => RecruitRow(all)).ToList();
            TestWorld.Set(all, "recruitUnitViews", rows);
            var info = View<CastleShowUnitsInfoView>(Screen);
            var item = View<CastleShowUnitsInfoViewItem>(info.transform, "buildingImage", "unitImage", "buildingName", "creatureName", "availableText", "growthText");
            item.castleBuildingType = CastleBuildingType.CreatureBarracks1;
            info.castleShowUnitsInfoViewItem.Add(item);

            _castle.Open(null);
            info.Open();
            // The info item shows the dwelling's name, the creature, 6 available and 6 growth.
            Assert.Equal(new[] { "CreatureBarracks1", "Footman", "6", "6" },
                new[] { item.buildingName.text, item.creatureName.text, Text(item, "availableText"), Text(item, "growthText") });

            // The first row's dwelling is built, the second's not; as many as the gold pays are bought.
            all.Open();
            var garrison = Garrison;
            // The row for the unbuilt second dwelling stays hidden.
            Assert.Equal(new[] { true, false }, rows.Select(x => x.gameObject.activeSelf));
            Assert.Equal(new[] { "Footman", "6" }, new[] { Text(rows[0], "unitName"), Text(rows[0], "unitsAvailableText") });
            rows[0].SetMax();
            // SetMax takes the lower of 6 available and 35 / 10 = 3 affordable.
            Assert.Equal("3", Text(rows[0], "unitsCountText"));
            rows[0].Buy();
            Assert.Equal(garrison + 3, Garrison);
            // Three footmen cost 30 of the 35 gold, leaving 5, and availability drops from 6 to 3.
            Assert.Equal(5f, GoldOf(Human));
            Assert.Equal("3", Text(rows[0], "unitsAvailableText"));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void RecruitAll_RowCostFollowsTheDwellingsNextCreature()
        {
            // A copy of the footman data, priced at 25 gold, serves as the creature of the
            // dwelling's second level.
            var knight = Object.Instantiate(_footman);
            knight.cost = InGold(25);
            // Both levels cost nothing to build, so all 100 gold is still there after the upgrade.
            Start(100, TestWorld.CastleBuilding<CreatureBarracksBuildingData>(CastleBuildingType.CreatureBarracks1, "creaturesLevelData", 1,
                new CreatureBarracksBuildingLevelData { creatureData = _footman, unitsPerWeek = 6, cost = InGold(0) },
                new CreatureBarracksBuildingLevelData { creatureData = knight, unitsPerWeek = 6, cost = InGold(0) }));
            var all = View<RecruitUnitViews>(Screen);
            var row = RecruitRow(all);
            TestWorld.Set(all, "recruitUnitViews", new List<RecruitUnitView> { row });
            _castle.Open(null);
            all.Open();

            // Upgraded to knights at 25 gold: the 100 gold pays four, and the total shows their price.
            _castle.GetBuildingByBuildingTypeIgnoreLevel<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1).Build();
            EngineLoop.RunFrame();
            // SetMax gives the lower of 6 available and 100 / 25 = 4, and 4 at 25 totals 100.
            row.SetMax();
            Assert.Equal("100", Text(TestWorld.Get<RectTransform>(row, "totalCostTarget").GetComponentInChildren<ResourceCostItemView>(), "count"));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void HeroBarracks_HumanChoosesAHeroAndHiresIt()
        {
            // A copy of the hero's unit data, with its own id and a 2500 price, is the only hero
            // offered.
            var known = Object.Instantiate(HumanHero.unitData);
            known.id = 7;
            known.unitName = "Anna";
            known.cost = InGold(2500);
            Start(3000, TestWorld.CastleBuilding<HeroBarracksBuildingData>(CastleBuildingType.HeroBarracks, "heroLevelData", 1,
                new HeroBarracksBuildingLevelData { cost = InGold(0), units = new List<UnitData> { known } }));
            // The hero stands at Spot, away from the castle.
            HumanHero.transform.position = Spot;
            var panels = BuildingViews();
            var barracks = View<HeroBarracksView>(panels.transform, "heroBarracksSelectionView", "unitsContainer");
            barracks.castleBuildingType = CastleBuildingType.HeroBarracks;
            var selection = TestWorld.Get<HeroBarracksSelectionView>(barracks, "heroBarracksSelectionView");
            Wire(selection, "bg", "icon", "unitName", "costContainer", "creaturesContainer");
            View<ResourceCostItemView>(TestWorld.Get<Transform>(selection, "costContainer"), "bg", "icon", "count");
            View<CreatureCountView>(TestWorld.Get<Transform>(selection, "creaturesContainer"), "countBg", "bg", "icon", "count");
            // Two slots for one offered hero; only the first shows an icon.
            var slots = Enumerable.Range(0, 2).Select(_ => View<SelectableHeroView>(TestWorld.Get<Transform>(barracks, "unitsContainer"), "bg", "icon")).ToArray();
            EngineLoop.RunFrame();

            _castle.Open(null);
            panels.Open(CastleBuildingType.HeroBarracks);
            Assert.True(barracks.gameObject.activeSelf);
            Assert.Equal(new[] { true, false }, slots.Select(x => TestWorld.Get<Image>(x, "icon").gameObject.activeSelf));
            slots[0].OnPointerClick(Pointer());
            Assert.Equal("Anna", Text(selection, "unitName"));
            Assert.Equal("2500", Text(selection.GetComponentInChildren<ResourceCostItemView>(), "count"));

            // Hiring places the new hero at the castle's gate and pays 2500 of the 3000 gold,
            // leaving 500. The slot and the selection then hide.
            barracks.Recruit();
            Assert.Same(known, _castle.EntranceUnit.unitData);
            Assert.Equal(500f, GoldOf(Human));
            Assert.False(TestWorld.Get<Image>(slots[0], "icon").gameObject.activeSelf);
            Assert.False(TestWorld.Get<TextMeshProUGUI>(selection, "unitName").gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void Market_TradesGoldForWoodAtItsRateAndWoodBack()
        {
            var wood = GameData.Instance.resourcesGameInfo[ResourceType.Wood];
            // 100 gold. The market's own rate is 0.1, and a separate pair rate converts wood to
            // gold at 5.
            Start(100, TestWorld.CastleBuilding<MarketCastleBuildingData>(CastleBuildingType.Market, "marketCastleBuildingLevelData", 1,
                new MarketCastleBuildingLevelData
                {
                    cost = InGold(0), resourceRate = 0.1f,
                    resourceTradeRates = new List<ResourceTradeRate> { new ResourceTradeRate { fromResource = wood, to = Gold, rate = 5 } }
                }));
            var panels = BuildingViews();
            var market = View<MarketBuildingView>(panels.transform, "fromResource", "toResource", "slider", "playerResourcesContainer", "marketResourcesContainer");
            market.castleBuildingType = CastleBuildingType.Market;
            market.resourceViewPrefab = Prefab<ResourceView>("image", "background", "text");
            Wire(market.fromResource, "image", "background", "text");
            Wire(market.toResource, "image", "background", "text");
            var slider = TestWorld.Get<Slider>(market, "slider");
            // As on the map dwelling, the test subscribes the slider's handler itself.
            slider.onValueChanged.AddListener(_ => market.SliderOnValueChange());

            // Gold for wood at the level's rate 0.1: a notch is 10 gold for 1 wood; a trade of 0 changes nothing.
            _castle.Open(null);
            panels.Open(CastleBuildingType.Market);
            Assert.True(market.gameObject.activeSelf);
            // At rate 0.1, 100 gold buys at most 10 wood, so there are 10 notches of 10 gold each.
            Assert.Equal(10, slider.maxValue);
            market.Trade();
            // Trading at 0 does not even create a wood entry in the inventory.
            Assert.Null(Human.ResourceInventory[ResourceType.Wood]);
            slider.value = 3;
            market.Trade();
            // Three notches cost 30 gold for 3 wood, leaving 70.
            Assert.Equal(70f, GoldOf(Human));
            Assert.Equal(3f, Human.ResourceInventory[ResourceType.Wood].value);

            // Reopened, the wood is listed; stone as the target frees wood as the source, then gold at the pair's rate 5.
            market.Close();
            panels.Open(CastleBuildingType.Market);
            EngineLoop.RunFrame();
            // Picking stone as the target first frees wood to be picked as the source; gold is
            // then chosen as the target.
            Pick(market.marketResourcesContainer, ResourceType.Stone);
            Pick(market.playerResourcesContainer, ResourceType.Wood);
            Pick(market.marketResourcesContainer, ResourceType.Gold);
            // The 3 wood held caps the slider at 3. Trading 2 at rate 5 adds 10 gold (70 to 80)
            // and leaves 1 wood.
            Assert.Equal(3, slider.maxValue);
            slider.value = 2;
            market.Trade();
            Assert.Equal(80f, GoldOf(Human));
            Assert.Equal(1f, Human.ResourceInventory[ResourceType.Wood].value);
            Assert.Equal("", Errors);
        }

        /// <summary>A person clicks the resource of that kind in a market list.</summary>
        private static void Pick(Transform list, ResourceType kind) =>
            list.GetComponentsInChildren<ResourceView>().Single(x => x.GetResourceValue().resourceData.resourceType == kind).OnPointerClick(Pointer());

        [Fact]
        public void Garrison_HeroDraggedInAndOutAndArmiesMoved()
        {
            // The wall building hands this modifier instance to heroes in the castle. The same
            // instance is later checked to be held exactly once.
            var wall = ScriptableObject.CreateInstance<DefenceWallModifier>();
            Start(0, Wall(wall));
            var units = ArmiesPanel();

            var baseDefender = _castle.DefendingUnit;
            HumanHero.transform.position = _castle.transform.position;
            // Ten frames let the castle take the hero standing on it as the unit at its gate.
            EngineLoop.RunFrames(10);
            Assert.Same(HumanHero, _castle.EntranceUnit);

            _castle.Open(null);
            Assert.Equal(HumanHero.hero.level.ToString(), Text(units.entranceUnitView.castleUnitHeroView, "levelText"));
            // The garrison has no hero yet, so its hero icon is hidden.
            Assert.False(TestWorld.Get<Image>(units.castleUnitView.castleUnitHeroView, "heroIcon").gameObject.activeSelf);

            // The visitor's icon dropped on the garrison's: the hero moves in with the garrison's creatures, keeping the wall once.
            DragOnto(units.entranceUnitView.castleUnitHeroView, units.castleUnitView.castleUnitHeroView);
            Assert.Same(HumanHero, _castle.DefendingUnit);
            // Assert.Single with the wall checks that moving in did not add the modifier a second
            // time.
            Assert.Single(HumanHero.battleUnitModifiers, wall);
            Assert.Null(_castle.EntranceUnit);
            Assert.Equal(HumanHero.hero.level.ToString(), Text(units.castleUnitView.castleUnitHeroView, "levelText"));
            // The garrison's slot texts now show the hero's own stacks, in order.
            Assert.Equal(Counts(HumanHero), Slots(units.castleUnitView));

            // Back out to the gate, still behind the wall; then the garrison takes the visitor's army but one stack.
            DragOnto(units.castleUnitView.castleUnitHeroView, units.entranceUnitView.castleUnitHeroView);
            Assert.Same(HumanHero, _castle.EntranceUnit);
            Assert.Single(HumanHero.battleUnitModifiers, wall);
            EngineLoop.RunFrames(5);
            // MoveUnitsUp moves the gate hero's stacks into the garrison but leaves the hero
            // exactly one stack.
            units.MoveUnitsUp();
            Assert.Single(HumanHero.creatures, x => x != null);
            // Each side's slot texts match its non-empty stacks in order.
            Assert.Equal(Counts(baseDefender), Slots(units.castleUnitView));
            Assert.Equal(Counts(HumanHero), Slots(units.entranceUnitView));
            Assert.DoesNotContain("at UI.", Errors);
        }

        [Fact]
        public void Garrison_TwoHeroesTradeGarrisonAndGateByButtonAndByPortrait()
        {
            var wall = ScriptableObject.CreateInstance<DefenceWallModifier>();
            // A copy of the hero's data with its own id and no price, offered by the hero
            // barracks.
            var kazimierz = Object.Instantiate(HumanHero.unitData);
            kazimierz.id = 7;
            kazimierz.cost = InGold(0);
            Start(0, Wall(wall), TestWorld.CastleBuilding<HeroBarracksBuildingData>(CastleBuildingType.HeroBarracks, "heroLevelData", 1,
                new HeroBarracksBuildingLevelData { cost = InGold(0), units = new List<UnitData> { kazimierz } }));
            var units = ArmiesPanel();
            HumanHero.transform.position = _castle.transform.position;
            EngineLoop.RunFrames(10);
            _castle.Open(null);
            // The first hero is moved into the garrison. The one hired next appears at the gate.
            DragOnto(units.entranceUnitView.castleUnitHeroView, units.castleUnitView.castleUnitHeroView);
            _castle.GetBuildingByBuildingTypeIgnoreLevel<HeroBarracksBuilding>(CastleBuildingType.HeroBarracks).Recruit(kazimierz);
            var hired = _castle.EntranceUnit;
            EngineLoop.RunFrames(10);

            // The swap button: the garrison's hero (footmen and wolves) goes to the gate, the hired one (footmen) in.
            units.SwapUnits();
            EngineLoop.RunFrames(10);
            AssertTraded(wall, hired, HumanHero);
            // The first hero holds stacks of 20 and 3; the hired hero holds a single stack of 20.
            Assert.Equal(new[] { "20", "3" }, Counts(HumanHero));
            Assert.Equal(new[] { "20" }, Counts(hired));

            // The gate's portrait dropped on the garrison's: back again, and the hired hero keeps its only stack.
            DragOnto(units.entranceUnitView.castleUnitHeroView, units.castleUnitView.castleUnitHeroView);
            EngineLoop.RunFrames(10);
            AssertTraded(wall, HumanHero, hired);
            Assert.Equal(new[] { "20" }, Counts(hired));
            Assert.Equal(new[] { "20", "3" }, Counts(HumanHero));
            // With false passed, the player's unit list holds exactly the two heroes in this
            // order.
            Assert.Equal(new[] { HumanHero, hired }, Human.GetUnits(false));
            Assert.DoesNotContain("at UI.", Errors);
        }

        /// <summary>The garrison and the gate hold these heroes, the gate's shown, each behind the wall once.</summary>
        private void AssertTraded(DefenceWallModifier wall, Unit garrison, Unit gate)
        {
            Assert.Same(garrison, _castle.DefendingUnit);
            Assert.Same(gate, _castle.EntranceUnit);
            // Whichever hero ends up at the gate must be active.
            Assert.True(gate.IsActive());
            Assert.Single(garrison.battleUnitModifiers, wall);
            Assert.Single(gate.battleUnitModifiers, wall);
        }

        /// <summary>
        /// Wall building data at level 1 with no cost, which hands out the given modifier.
        /// </summary>
        private CastleBuildingData Wall(DefenceWallModifier wall) =>
            TestWorld.CastleBuilding<WallCastleBuildingData>(CastleBuildingType.Wall, "wallCastleBuildingLevelData", 1,
                new WallCastleBuildingLevelData { cost = InGold(0), defenceWallModifier = wall });

        /// <summary>The castle screen's armies panel: the garrison's and the gate's hero and seven slots each.</summary>
        private static CastleUnitsView ArmiesPanel()
        {
            // A DragCanvas is created for dragging the portraits.
            Ui("DragCanvas").AddComponent<DragCanvas>();
            var units = View<CastleUnitsView>(Screen, "castleUnitView", "entranceUnitView");
            foreach (var army in new[] { units.castleUnitView, units.entranceUnitView })
            {
                Wire(army, "castleUnitHeroView");
                Wire(army.castleUnitHeroView, "heroIcon", "levelText", "movementLeftImg", "manaLeftImg");
                // Seven slots per side, each built by Slot.
                army.slotViews = Enumerable.Range(0, 7)
                    .Select(_ => Slot(army.transform)).ToList();
            }
            return units;
        }

        /// <summary>
        /// The unit's non-empty stack counts as text, in slot order, for comparing with Slots.
        /// </summary>
        private static string[] Counts(Unit unit) => unit.creatures.Where(x => x != null).Select(x => x.count.ToString()).ToArray();

        /// <summary>
        /// The count text of each non-empty slot view, in order.
        /// </summary>
        private static string[] Slots(UnitCreaturesView army) =>
            army.slotViews.Where(x => !x.IsEmpty()).Select(x => Text(x, "creaturesCount")).ToArray();
    }
}
