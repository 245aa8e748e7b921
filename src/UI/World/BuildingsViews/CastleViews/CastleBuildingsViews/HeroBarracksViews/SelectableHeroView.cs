/*
 * One clickable hero slot in the barracks. Init stores a UnitData and a selection callback, then
 * shows either the unit's icon on the active background or an empty inactive slot. A click on a
 * filled slot passes the stored UnitData to the callback, and empty slots ignore clicks.
 */
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Artifacts;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.GameManagers;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.UnitSkills;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.HeroBarracksViews
{
    public class SelectableHeroView : MonoBehaviour, IPointerClickHandler
    {
        private UnitData _unitData;
        [SerializeField] private Image bg;
        [SerializeField] private Image icon;
        [SerializeField] private Sprite activeBg;
        [SerializeField] private Sprite inactiveBg;

        public delegate void UnitDataSelectedDelegate(UnitData unitData);

        private UnitDataSelectedDelegate _unitDataSelected;

        public void Init(UnitData unitData, UnitDataSelectedDelegate unitDataSelected)
        {
            _unitData = unitData;
            _unitDataSelected = unitDataSelected;

            if (unitData == null)
            {
                bg.sprite = inactiveBg;
                icon.gameObject.SetActive(false);
                return;
            }

            bg.sprite = activeBg;
            icon.gameObject.SetActive(true);
            icon.sprite = unitData.icon;
        }

        /// <summary>
        /// Unity's EventSystem calls this through IPointerClickHandler when the slot is clicked.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_unitData == null)
            {
                return;
            }

            // The null-conditional call means a slot initialised without a callback does nothing
            // on click.
            _unitDataSelected?.Invoke(_unitData);
        }
    }
}
