/*
 * Draws one building tile in the town hall: the current level's icon, the translated name and a
 * background color that sums up the build state. Clicking the tile asks the owning TownHallView to
 * open the buy panel for that building. TownHallView calls UpdateView again after a building is
 * bought.
 */
using Game.World.Buildings.Castles.CastleBuildings;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.TownHallViews
{
    public class TownHallCastleBuildingView : MonoBehaviour, IPointerClickHandler
    {
        private TownHallView _townHallView;
        private CastleBuilding _castleBuilding;
        
        [SerializeField] private Image icon;
        [SerializeField] private Image backGround;
        [SerializeField] private TMPro.TextMeshProUGUI buildingName;
        /// <summary>
        /// Inspector colors for the four states set in UpdateView. The values here are only
        /// defaults.
        /// </summary>
        [SerializeField] private Color maxLevel = new Color(0,0.467f,0.714f);
        [SerializeField] private Color canBuild = new Color(0.024f,0.839f,0.627f);
        [SerializeField] private Color castleCantBuild = Color.yellow;
        [SerializeField] private Color cantBuild = new Color(0.937f,0.137f,0.235f);

        public void Init(CastleBuilding castleBuilding, TownHallView townHallView)
        {
            _townHallView = townHallView;
            _castleBuilding = castleBuilding;
            UpdateView();
        }

        public void UpdateView()
        {
            icon.sprite = _castleBuilding.GetLevelData().icon;
            buildingName.text = _castleBuilding.GetCastleBuildingData().BuildingName.Translate();

            // Max level is checked first, so a fully built building gets maxLevel whatever
            // CanBuild returns.
            if (_castleBuilding.GetLevel() >= _castleBuilding.GetCastleBuildingData().MaxLevel)
            {
                backGround.color = maxLevel;
                return;
            }
           
            // When CanBuild is true, the tile gets castleCantBuild if CastleCanBuild returns false
            // and canBuild otherwise. Every other case falls through to cantBuild.
            if (_castleBuilding.CanBuild())
            {
                if (!_castleBuilding.CastleCanBuild())
                {
                    backGround.color = castleCantBuild;
                    return;
                }
                
                backGround.color = canBuild;
                return;
            }
          
            backGround.color = cantBuild;

        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _townHallView.OpenCastleBuildingBuyView(_castleBuilding);
        }
    }
}
