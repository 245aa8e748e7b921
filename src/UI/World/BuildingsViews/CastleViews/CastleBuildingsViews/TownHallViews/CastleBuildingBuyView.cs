/*
 * Shows the detail panel for buying the next level of one castle building: its next-level icon,
 * name, description, level, cost and requirements. The buy button is enabled only when the
 * building can be built. Open(building, townHallView) stores both and refreshes the contents
 * before showing the panel. Build builds the next level when allowed, asks the town hall to
 * refresh its tiles and closes the panel.
 */
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using UI.Menu;
using UI.RequirementViews;
using UI.World.Items.Resources;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Utils.Extensions;
using Object = UnityEngine.Object;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.TownHallViews
{
    public class CastleBuildingBuyView : BaseView<CastleBuildingBuyView>
    {
        private CastleBuilding _castleBuilding;
        private TownHallView _townHallView;
        [SerializeField] private Image image;
        [SerializeField] private TMPro.TextMeshProUGUI buildingNameText;
        [SerializeField] private TMPro.TextMeshProUGUI buildingDescription;
        [SerializeField] private TMPro.TextMeshProUGUI buildingLevelText;
        [SerializeField] private Button buyButton;
        [SerializeField] private ResourceCostItemView resourceCostItemViewPrefab;
        [SerializeField] private RectTransform resourceCostsTransform;
        [SerializeField] private RequirementView requirementViewPrefab;
        [SerializeField] private RectTransform requirementsTransform;

        /// <summary>
        /// UpdateView runs before Open so the contents are current when the panel appears.
        /// </summary>
        public void Open(CastleBuilding castleBuilding, TownHallView townHallView)
        {
            _townHallView = townHallView;
            _castleBuilding = castleBuilding;
            UpdateView();
            Open();
        }

        public void Build()
        {
            // If the building cannot be built, the click does nothing and the panel stays open.
            if (_castleBuilding.CanBuild())
            {
                _castleBuilding.Build();
                _townHallView.UpdateViewData();
                Close();
            }
        }

        private void CreateCostViews()
        {
            // Passing true also finds inactive children. Destroy takes effect at the end of the
            // frame, after the new views have been added.
            var oldCostViews = resourceCostsTransform.GetComponentsInChildren<ResourceCostItemView>(true);
            foreach (var resourceCostItemView in oldCostViews)
            {
                Destroy(resourceCostItemView.gameObject);
            }
            
            var cost = _castleBuilding.GetCost();
            foreach (var c in cost)
            {
                var item = Instantiate(resourceCostItemViewPrefab, resourceCostsTransform);
                item.Init(c);
            }
        }

        private void CreateRequirementViews()
        {
            var oldRequirementViews = requirementsTransform.GetComponentsInChildren<RequirementView>(true);
            foreach (var requirementView in oldRequirementViews)
            {
                Destroy(requirementView.gameObject);
            }

            // One requirement view for each CastleBuildingRequirementProgress the building
            // reports.
            var requirements = _castleBuilding.Requirements();
            foreach (CastleBuildingRequirementProgress requirement in requirements)
            {
                var item = Instantiate(requirementViewPrefab, requirementsTransform);
                item.Init(requirement);
            }
        }
        
        public void UpdateView()
        {
            var castleBuildingData = _castleBuilding.GetCastleBuildingData();
            
            // The icon comes from the next level's data, while the level text shows the current
            // level, so level 2 of a maximum of 3 reads 2/3.
            image.sprite = _castleBuilding.GetNextLevelData().icon;
            buildingNameText.text = castleBuildingData.BuildingName.Translate();
            buildingDescription.text = castleBuildingData.Description.Translate();
            buildingLevelText.text = $"{_castleBuilding.GetLevel()}/{castleBuildingData.MaxLevel}";
            // The button state is recomputed from CanBuild on every refresh, and Build checks
            // CanBuild again before acting.
            buyButton.interactable = _castleBuilding.CanBuild();
            
            CreateCostViews();
            CreateRequirementViews();
        }
    }
}
