/*
 * Shows the hero of one castle unit row (icon, level, share of movement points left and mana over
 * max mana) and lets it be dragged onto the other row's hero view. During a drag, the icon is
 * reparented to a shared drag canvas and moved by pointer deltas. At drag end it is always put
 * back under its original parent at zero local position. Dropping another hero view here asks the
 * owning CastleUnitView to swap, and that view passes the swap on to the castle units view.
 */
using Game.World.Players.Units;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils.Extensions;
using TMPro;
using Game.World.GameObjectStatistics;

namespace UI.World.BuildingsViews.CastleViews.Units
{
    public class CastleUnitHeroView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [SerializeField] Image heroIcon;
        RectTransform _iconTransform;
        float _lastDrag;
        bool _canDrag;
        Unit _unit;
        CastleUnitView _castleUnitView;
        [SerializeField] TextMeshProUGUI levelText;
        [SerializeField] Image movementLeftImg;
        [SerializeField] Image manaLeftImg;

        void Awake()
        {
            heroIcon.gameObject.SetActive(true);
            // The icon's parent is stored, not the icon, because the icon leaves that parent
            // during a drag and must be returned to it.
            _iconTransform = heroIcon.transform.parent.GetComponent<RectTransform>();
        }

        public void Init(Unit unit, CastleUnitView castleUnitView)
        {
            if (unit != null && unit.hero != null)
            {
                heroIcon.sprite = unit.hero.Icon;
                heroIcon.gameObject.SetActive(true);
                levelText.text = unit.hero.level.ToString();
                movementLeftImg.fillAmount = unit.turnBasedNavAgent.GetMovementPointsLeftPercentage();
                // The fill is current mana divided by max mana, read from the hero's statistics.
                manaLeftImg.fillAmount = unit.hero.statistics[StatisticsType.Mana].value / unit.hero.statistics[StatisticsType.MaxMana].value;
            }
            else
            {
                // A row without a hero hides the icon and empties every readout.
                heroIcon.gameObject.SetActive(false);
                levelText.text = null;
                movementLeftImg.fillAmount = 0;
                manaLeftImg.fillAmount = 0;
            }
            _unit = unit;
            _castleUnitView = castleUnitView;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag that starts within 0.1 seconds of the previous accepted start is refused. The
            // flag makes OnDrag and OnEndDrag treat it as not draggable.
            if (Time.time < _lastDrag + 0.1f)
            {
                eventData.Use();
                _canDrag = false;
                return;
            }

            _canDrag = true;
            _lastDrag = Time.time;

            // The icon is detached from its row's layout so it can follow the pointer.
            heroIcon.transform.SetParent(DragCanvas.DragObject.transform);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Refused drags and empty rows leave the icon where it is.
            if (!CanHandleDrag() || _unit == null)
            {
                eventData.Use();
                return;
            }

            var iconTransform = heroIcon.rectTransform;
            // Adding the pointer's per-frame delta keeps the icon at its original offset from the
            // pointer.
            iconTransform.position += (Vector3)eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The icon is restored before the drag check, so it returns home even after a refused
            // drag.
            heroIcon.transform.SetParent(_iconTransform);
            heroIcon.rectTransform.localPosition = Vector3.zero;

            if (!CanHandleDrag())
            {
                eventData.Use();
                return;
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            // Dropping a hero view onto itself does nothing.
            if (eventData.pointerDrag.GetInstanceID() == gameObject.GetInstanceID())
            {
                return;
            }

            // Only another hero view is accepted; any other dragged object is ignored.
            var castleUnitView = eventData.pointerDrag.GetComponent<CastleUnitHeroView>();

            if (castleUnitView == null)
            {
                return;
            }

            // The castle units view then exchanges the heroes of the defending and entrance units.
            _castleUnitView.Swap(castleUnitView._castleUnitView);
        }

        public bool CanHandleDrag()
        {
            return _canDrag;
        }
    }
}
