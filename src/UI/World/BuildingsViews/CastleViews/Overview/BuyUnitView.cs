/*
 * One tile of the castle overview, bound to a single building. The tile listens for the building's
 * level-up and update events and redraws on each. A barracks above level 0 is drawn as active,
 * with the creature icon, weekly growth and stock. Anything else is drawn as inactive with no icon
 * or text. Clicking opens that building's own screen, and hovering shows a creature tooltip, both
 * only in the active case.
 */
using Game.World.Buildings.Castles.CastleBuildings;
using UnityEngine;
using UnityEngine.UI;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UI.ToolTips;
using TMPro;

namespace UI.World.BuildingsViews.CastleViews.Overview
{
    public class BuyUnitView : MonoBehaviour
    {
        CreatureBarracksBuilding _creatureBarracks;
        public Image icon;
        public Image bgImg;
        public Sprite activeSprite;
        public Sprite notActiveSprite;
        public TextMeshProUGUI unitsCountText;

        public void Init(CastleBuilding castleBuilding)
        {
            // Unsubscribing from the previous building keeps a reused tile from redrawing for a
            // building it no longer shows.
            if (_creatureBarracks != null)
            {
                _creatureBarracks.OnLevelUp -= CastleBuildingOnLevelUp;
                _creatureBarracks.OnUpdated -= CastleBuildingOnLevelUp;
            }

            // A building that is not a barracks becomes null here, so the tile draws as inactive.
            _creatureBarracks = castleBuilding as CreatureBarracksBuilding;

            if (_creatureBarracks != null)
            {
                _creatureBarracks.OnLevelUp += CastleBuildingOnLevelUp;
                // Both events share one handler because each only needs a redraw.
                _creatureBarracks.OnUpdated += CastleBuildingOnLevelUp;
            }

            Refresh();
        }

        void CastleBuildingOnLevelUp(CastleBuilding castlebuilding)
        {
            Refresh();
        }

        void Refresh()
        {
            // Level 0 counts as not built, so a level 0 barracks looks like an empty tile.
            if (_creatureBarracks != null && _creatureBarracks.GetLevel() > 0)
            {
                bgImg.sprite = activeSprite;
                icon.gameObject.SetActive(true);
                icon.sprite = _creatureBarracks.GetCreatureData().icons.icon;
                // For example, growth 4 and stock 12 are shown as "+4(12)".
                unitsCountText.text = string.Format("+{0}({1})", _creatureBarracks.CountPerWeek(), _creatureBarracks.Count());
            }
            else
            {
                bgImg.sprite = notActiveSprite;
                unitsCountText.text = string.Empty;
                icon.gameObject.SetActive(false);
            }
        }

        public void OnClick()
        {
            if (_creatureBarracks != null && _creatureBarracks.GetLevel() > 0)
            {
                CastleBuildingsViewsManager.Instace.Open(_creatureBarracks.castleBuildingType);
            }
        }

        public void ShowTooltip(Vector3 position, float height)
        {
            if (_creatureBarracks != null && _creatureBarracks.GetLevel() > 0)
            {
                ToolTipManager.Instance.ShowCreature(position, _creatureBarracks.GetCreatureData(), false, height);
            }
        }
    }
}
