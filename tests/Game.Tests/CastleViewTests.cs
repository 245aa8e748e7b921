using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.Items.Resources;
using Game.World.Players;
using TMPro;
using UI.RequirementViews;
using UI.World.BuildingsViews;
using UI.World.BuildingsViews.CastleViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.TownHallViews;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ViewSetup;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Map building windows and the castle screen, in the host's World scene with its first
    /// player made human: a visit routed to its window, the castle opened from the map, a
    /// dwelling bought in the town hall and creatures recruited there.
    /// </summary>
    public class CastleViewTests : EngineTest
    {
        private readonly Player _player;
        private readonly Castle _castle;
        private readonly ResourceData _gold;

        public CastleViewTests()
        {
            LoadWorldScene();
            _player = GameManager.Instance.players[0];
            _player.playerData.isAi = false;
            _castle = _player.GetComponentInChildren<Castle>();
            _gold = Object.FindObjectsOfType<Game.World.Items.Resources.Resource>()[0].resourceValue.resourceData;
        }

        private ResourceContainer Gold(float amount)
        {
            var cost = new ResourceContainer();
            TestWorld.Set(cost, "values", new List<ResourceValue> { new ResourceValue(amount, _gold) });
            return cost;
        }

        [Fact]
        public void BuildingVisit_OwnersClickShowsTheDefaultWindow()
        {
            EngineLoop.RunFrame();
            var view = Object.FindObjectsOfType<DefaultBuildingView>(true).Single();
            var mine = Object.FindObjectsOfType<ResourceBuilding>().Single();
            mine.buildingData.description = "Gives gold";

            mine.Open(null);

            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("Gold mine", TestWorld.Get<TextMeshProUGUI>(view, "title").text);
            Assert.Equal("Gives gold", TestWorld.Get<TextMeshProUGUI>(view, "description").text);
        }

        [Fact]
        public void CastleScreen_TownHallBuildsADwellingWhoseCreaturesAreRecruited()
        {
            var wolf = Object.FindObjectOfType<Game.World.Spawners.UnitSpanner>().unitCreatureSlots[0].unitCreatureSpawns[0].creatureData;
            wolf.cost = Gold(10);
            var dwelling = TestWorld.Data<CreatureBarracksBuildingData>("Kennel");
            dwelling.BuildingName = "Kennel";
            dwelling.CastleBuildingType = CastleBuildingType.CreatureBarracks1;
            TestWorld.Set(dwelling, "creaturesLevelData", new List<CreatureBarracksBuildingLevelData>
            {
                new CreatureBarracksBuildingLevelData { creatureData = wolf, unitsPerWeek = 6, cost = Gold(100) }
            });
            _castle.CastleData.buildings.Add(dwelling);
            _player.ResourceInventory.Add(new ResourceValue(200, _gold));

            // The castle screen's building panels, as the scene holds them under the CastleView.
            var castleView = CastleView.Instance;
            var panels = Ui("CastleBuildingViews", castleView.transform).AddComponent<CastleBuildingsViewsManager>();
            var costPrefab = Prefab<ResourceCostItemView>("bg", "icon", "count");
            var townHall = View<TownHallView>(panels.transform, "targetTransform");
            townHall.castleBuildingType = CastleBuildingType.TownHall;
            TestWorld.Set(townHall, "townHallCastleBuildingViewPrefab", Prefab<TownHallCastleBuildingView>("icon", "backGround", "buildingName"));
            var buy = View<CastleBuildingBuyView>(townHall.transform, "image", "buildingNameText", "buildingDescription",
                "buildingLevelText", "buyButton", "resourceCostsTransform", "requirementsTransform");
            TestWorld.Set(buy, "resourceCostItemViewPrefab", costPrefab);
            TestWorld.Set(buy, "requirementViewPrefab", Prefab<RequirementView>("icon", "text"));
            var kennel = View<CreatureBarracksView>(panels.transform, "title", "unitImage", "slider", "toRecruitText",
                "availableText", "growthText", "costTarget", "totalCostTarget", "statisticsView", "recruitUnitSkillPanelView");
            kennel.castleBuildingType = CastleBuildingType.CreatureBarracks1;
            TestWorld.Set(kennel, "unitCostViewPrefab", costPrefab);
            TestWorld.Set(TestWorld.Get<StatisticsView>(kennel, "statisticsView"), "prefab", Prefab<StatisticsValueView>("valueText"));
            var skills = TestWorld.Get<RecruitUnitSkillPanelView>(kennel, "recruitUnitSkillPanelView");
            Wire(skills, "targetTransform");
            TestWorld.Set(skills, "recruitUnitSkillViewPrefab", Prefab<RecruitUnitSkillView>("icon"));
            EngineLoop.RunFrame();

            _castle.Open(null);
            Assert.True(castleView.gameObject.activeSelf);
            Assert.Equal(GameState.Castle, GameManager.Instance.currentGameState);

            // Town hall: a tile per building; the kennel's tile opens its buy dialog.
            panels.Open(CastleBuildingType.TownHall);
            Assert.True(townHall.gameObject.activeSelf);
            var tiles = townHall.GetComponentsInChildren<TownHallCastleBuildingView>();
            Assert.Equal(new[] { "Town hall", "Kennel" }, tiles.Select(x => TestWorld.Get<TextMeshProUGUI>(x, "buildingName").text));
            panels.Open(CastleBuildingType.CreatureBarracks1);
            Assert.False(kennel.gameObject.activeSelf);
            tiles[1].OnPointerClick(Pointer());
            Assert.Equal("0/1", TestWorld.Get<TextMeshProUGUI>(buy, "buildingLevelText").text);
            Assert.True(TestWorld.Get<Button>(buy, "buyButton").interactable);
            buy.Build();
            Assert.False(buy.gameObject.activeSelf);
            Assert.Equal(100, _player.ResourceInventory[ResourceType.Gold].value);
            var built = _castle.GetBuildingByBuildingType<CreatureBarracksBuilding>(CastleBuildingType.CreatureBarracks1);
            Assert.Equal(6, built.Count());

            // The dwelling now opens; three wolves are recruited into the garrison.
            panels.Open(CastleBuildingType.CreatureBarracks1);
            Assert.True(kennel.gameObject.activeSelf);
            Assert.Equal("6", TestWorld.Get<TextMeshProUGUI>(kennel, "availableText").text);
            var wolves = _castle.DefendingUnit.creatures.Where(x => x != null).Sum(x => x.count);
            TestWorld.Get<Slider>(kennel, "slider").value = 3;
            kennel.AddClick();
            Assert.Equal(wolves + 3, _castle.DefendingUnit.creatures.Where(x => x != null).Sum(x => x.count));
            Assert.Equal(70, _player.ResourceInventory[ResourceType.Gold].value);
            Assert.Equal("3", TestWorld.Get<TextMeshProUGUI>(kennel, "availableText").text);

            castleView.Close();
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            EngineLoop.RunFrame();
            // The World scene has no camera mover for a human's turn; only the views are judged here.
            Assert.DoesNotContain("at UI.", Errors);
        }
    }
}
