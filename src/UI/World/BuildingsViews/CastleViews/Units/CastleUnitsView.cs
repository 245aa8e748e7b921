/*
 * Controls the defending and entrance rows of the castle screen. On each castle view open, it
 * moves its four castle event subscriptions to the new castle and binds both rows to the castle's
 * units. Those castle events then rebind the matching row. Swap and move actions ask the castle to
 * change its units and reinitialise both rows from the castle. Every action and event first clears
 * the creature slot selection. Unit swaps and moves are throttled by swapDelay, but hero swaps are
 * not.
 */
using System.Collections.Generic;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Players.Units;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils.Extensions;
using Utils;

namespace UI.World.BuildingsViews.CastleViews.Units
{
    public class CastleUnitsView : MonoBehaviour
    {
        Castle _castle;
        CastleView _castleView;
        public CastleUnitView castleUnitView;
        public CastleUnitView entranceUnitView;
        /// <summary>
        /// Minimum number of seconds between unit swaps or moves, counted from _lastSwap.
        /// </summary>
        public float swapDelay = 0.05f;
        float _lastSwap;
        public CreatureSlotView selectedCreatureSlotView;
        public List<CreatureSlotView> creatureSlotViews;

        void Awake()
        {
            if (_castleView == null)
            {
                _castleView = MonoBehaviourSingleton<CastleView>.Instance;

                if (_castleView == null)
                {
                    // If the singleton is not available yet, the view is looked up by name in the
                    // scene.
                    _castleView = ObjectFinder.FindObjectInScene("CastleView").GetComponent<CastleView>();
                }

                _castleView.OnCastleViewOpen += CastleViewOnCastleViewOpen;
            }

            foreach (var creatureSlotView in creatureSlotViews)
            {
                creatureSlotView.OnClick += CreatureSlotViewOnClick;
            }

            DeselectAll();
        }

        void CreatureSlotViewOnClick(CreatureSlotView creatureSlotView)
        {
            DeselectAll();
            // Clicking an empty slot only clears the selection, and a filled slot becomes the one
            // selected slot.
            if (!creatureSlotView.IsEmpty())
            {
                selectedCreatureSlotView = creatureSlotView;
                selectedCreatureSlotView.Select();
            }
        }

        void DeselectAll()
        {
            selectedCreatureSlotView = null;

            foreach (var creatureSlotView in creatureSlotViews)
            {
                if (creatureSlotView != null)
                {
                    creatureSlotView.Deselect();
                }
            }
        }

        void OnDisable()
        {
            DeselectAll();
        }

        void CastleViewOnCastleViewOpen(Castle castle)
        {
            DeselectAll();
            // Unsubscribes from the previous castle so its events no longer drive these rows.
            if (_castle != null)
            {
                _castle.OnAddDefendingUnit -= CastleOnAddDefendingUnit;
                _castle.OnRemoveDefendingUnit -= CastleOnRemoveDefendingUnit;
                _castle.OnUnitEnter -= CastleOnUnitEnter;
                _castle.OnUnitLeave -= CastleOnUnitLeave;
            }

            _castle = castle;

            _castle.OnAddDefendingUnit += CastleOnAddDefendingUnit;
            _castle.OnRemoveDefendingUnit += CastleOnRemoveDefendingUnit;
            _castle.OnUnitEnter += CastleOnUnitEnter;
            _castle.OnUnitLeave += CastleOnUnitLeave;

            // Each row removes its old unit handler inside its own Init.
            castleUnitView.Init(this, castle.DefendingUnit);
            entranceUnitView.Init(this, castle.EntranceUnit);
        }

        void CastleOnUnitLeave(Unit unit)
        {
            // Enter and leave events rebind only the entrance row, using the unit the event
            // carries.
            entranceUnitView.Init(this, unit);
            DeselectAll();
        }

        void CastleOnUnitEnter(Unit unit)
        {
            entranceUnitView.Init(this, unit);
            DeselectAll();
        }

        void CastleOnRemoveDefendingUnit(Unit unit)
        {
            castleUnitView.Init(this, unit);
            DeselectAll();
        }

        void CastleOnAddDefendingUnit(Unit unit)
        {
            castleUnitView.Init(this, unit);
            DeselectAll();
        }

        public void SwapUnits()
        {
            DeselectAll();
            // With swapDelay at 0.05, a call 0.03 seconds after the last recorded swap is dropped.
            if (!CanSwap())
            {
                return;
            }

            // The timestamp is recorded before the castle changes its units.
            Swap();

            _castle.SwapCreaturesUnits();
            castleUnitView.Clear();
            entranceUnitView.Clear();
            castleUnitView.Init(this, _castle.DefendingUnit);
            entranceUnitView.Init(this, _castle.EntranceUnit);
        }

        public void SwapHeroes()
        {
            DeselectAll();
            castleUnitView.Clear();
            entranceUnitView.Clear();
            // Both rows drop their unit handlers before the castle swaps heroes, then rebind to
            // the units the castle now holds.
            _castle.SwapHeroes();
            castleUnitView.Init(this, _castle.DefendingUnit);
            entranceUnitView.Init(this, _castle.EntranceUnit);
        }

        bool CanSwap()
        {
            // The comparison is strict, so a call exactly swapDelay seconds later is still
            // rejected.
            return Time.time - _lastSwap > swapDelay;
        }

        void Swap()
        {
            _lastSwap = Time.time;
        }

        public void MoveUnitsDown()
        {
            DeselectAll();

            if (!CanSwap())
            {
                return;
            }

            // When a unit is at the entrance, units are moved into it; when there is none, a whole
            // swap is done instead.
            if (_castle.EntranceUnit != null)
            {
                _castle.MoveUintsToEntranceUnit();
                castleUnitView.Clear();
                entranceUnitView.Clear();
                castleUnitView.Init(this, _castle.DefendingUnit);
                entranceUnitView.Init(this, _castle.EntranceUnit);
                
                // The timestamp is set after the move here. The fallback sets it inside SwapUnits,
                // whose own throttle check passes because nothing has been recorded since the
                // check above.
                Swap();
            }
            else
            {
                SwapUnits();
            }
        }

        public void MoveUnitsUp()
        {
            DeselectAll();
            if (!CanSwap())
            {
                return;
            }

            // Mirrors MoveUnitsDown, moving units into the defending unit instead.
            if (_castle.EntranceUnit != null)
            {
                _castle.MoveUintsToDefendingUnit();
                castleUnitView.Clear();
                entranceUnitView.Clear();
                castleUnitView.Init(this, _castle.DefendingUnit);
                entranceUnitView.Init(this, _castle.EntranceUnit);
                Swap();
            }
            else
            {
                SwapUnits();
            }
        }
    }
}
