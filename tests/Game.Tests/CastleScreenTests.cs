using System.Collections.Generic;
using System.Linq;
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
using UI.World.BuildingsViews.CastleViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.BuildingsViews.CreatureBarracksWorldBuildingViews;
using UI.World.BuildingsViews.RewardsBuildingViews;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ViewSetup;

namespace Game.Tests
{
    /// <summary>
    /// Map building windows and the castle screen's panels (J25, J26, J28-J37) in the host's World
    /// scene, wired as the scene's inspector would and driven through their buttons.
    /// </summary>
    public class CastleScreenTests : WorldMapSetup
    {
        private static readonly Vector3 Spot = new Vector3(-5, -4, 0);
        private Castle _castle;
        private CreatureData _footman;

        public CastleScreenTests()
        {
            LoadWorld();
            _castle = Human.GetComponentInChildren<Castle>();
            _footman = HumanHero.creatures[0].creatureData;
            _footman.cost = Gold(10);
        }

        private ResourceContainer Gold(float amount)
        {
            var cost = new ResourceContainer();
            TestWorld.Set(cost, "values", new List<ResourceValue> { new ResourceValue(amount, base.Gold) });
            return cost;
        }

        private void SetGold(float amount)
        {
            Human.ResourceInventory.Clear();
            Human.ResourceInventory.Add(new ResourceValue(amount, base.Gold));
        }

        private static string Text(Component view, string field) => TestWorld.Get<TextMeshProUGUI>(view, field).text;

        /// <summary>A recruit panel's statistics and skills, with their item templates.</summary>
        private static void Panels(Component view)
        {
            TestWorld.Set(TestWorld.Get<StatisticsView>(view, "statisticsView"), "prefab", Prefab<StatisticsValueView>("valueText"));
            var skills = TestWorld.Get<RecruitUnitSkillPanelView>(view, "recruitUnitSkillPanelView");
            Wire(skills, "targetTransform");
            TestWorld.Set(skills, "recruitUnitSkillViewPrefab", Prefab<RecruitUnitSkillView>("icon"));
        }

        [Fact]
        public void RewardBuilding_HumanPicksTwoOfThreeRewardsAndTakesThem()
        {
            var rewards = new RewardsContainer
            {
                expRewards = new List<ExpReward> { new ExpReward { experience = 30 } },
                resourceRewards = new List<ResourceReward>
                {
                    new ResourceReward { resourceValue = new ResourceValue(40, base.Gold) },
                    new ResourceReward { resourceValue = new ResourceValue(5, base.Gold) }
                },
                artifactRewards = new List<ArtifactReward>(),
                takeExpRewards = 1,
                takeResourceRewards = 2,
            };
            var chest = Place<RewardBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "rewardsContainer", rewards);
                x.selectionPoints = 2;
            });
            var view = UnityEngine.Object.FindObjectsOfType<RewardsBuildingView>(true).Single();
            Wire(view, "title", "description", "rewardsContainer");
            TestWorld.Set(view, "rewardViewPrefab", Prefab<RewardView>("reawardImage", "bgImage", "bgcCountImage"));
            var message = View<SelectRewardMsgView>(null, false, "countText");
            var gold = GoldOf(Human);

            Click(HumanHero, chest);
            Assert.True(view.gameObject.activeSelf);
            var tiles = view.GetComponentsInChildren<RewardView>();
            Assert.Equal(3, tiles.Length);
            Assert.Equal("RewardBuilding", Text(view, "title"));

            // One of two picks made: taking is refused with the one still to choose.
            tiles[0].Select();
            view.TakeRewards();
            Assert.True(message.gameObject.activeSelf);
            Assert.Equal("1", Text(message, "countText"));

            // A third pick drops the oldest (the experience); the two gold rewards are taken.
            tiles[1].Select();
            tiles[2].Select();
            Assert.False(tiles[0].IsSelected);
            view.TakeRewards();
            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(gold + 45, GoldOf(Human));
            Assert.Equal(0f, HumanHero.hero.experience);
            Assert.True(chest.isEmpty);
            Assert.Equal("", Errors.ToString());
        }

        [Fact]
        public void MapDwelling_HumanRecruitsWhatTheGoldPaysThroughTheWindow()
        {
            var dwelling = Place<CreatureBarracksWorldBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "unitsPerWeek", 5);
                TestWorld.Set(x, "creatureData", _footman);
            });
            var view = UnityEngine.Object.FindObjectsOfType<CreatureBarracksWorldBuildingView>(true).Single();
            Wire(view, "title", "unitImage", "slider", "toRecruitText", "availableText", "growthText", "costTarget",
                "totalCostTarget", "statisticsView", "recruitUnitSkillPanelView");
            TestWorld.Set(view, "unitCostViewPrefab", Prefab<ResourceCostItemView>("bg", "icon", "count"));
            Panels(view);
            var slider = TestWorld.Get<Slider>(view, "slider");
            slider.onValueChanged.AddListener(_ => view.SliderOnValueChange());
            SetGold(35);
            var footmen = HumanHero.creatures[0].count;

            Click(HumanHero, dwelling);
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("5", Text(view, "availableText"));
            Assert.Equal("5/week", Text(view, "growthText"));

            // Five wanted, three paid for: the slider is cut to 3 and the total shows their price.
            slider.value = 5;
            Assert.Equal(3, slider.value);
            Assert.Equal("3", Text(view, "toRecruitText"));
            var total = TestWorld.Get<RectTransform>(view, "totalCostTarget").GetComponentInChildren<ResourceCostItemView>();
            Assert.Equal("30", Text(total, "count"));
            view.AddClick();
            Assert.Equal(footmen + 3, HumanHero.creatures[0].count);
            Assert.Equal(5f, GoldOf(Human));
            Assert.Equal("2", Text(view, "availableText"));
            Assert.Equal(2, slider.maxValue);
            Assert.Equal("", Errors.ToString());
        }
    }
}
