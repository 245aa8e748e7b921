/*
 * Asks for confirmation before killing a unit: Open stores the unit and a callback, and Kill makes
 * the unit die, runs the callback and then closes the popout.
 */
using Game.World.Players.Units;
using UI.Menu;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Popouts {
    public class KillUnitPopout : BaseView<KillUnitPopout> {
        Unit _unit;
        System.Action _onUnitKill;
        
        public void Open(Unit unit, System.Action onUnitKill) {
            _unit = unit;
            _onUnitKill = onUnitKill;
            Open();
        }

        public void Kill() {
            if (_unit != null) {
                _unit.Die();
                _onUnitKill?.Invoke();
            }
            // The popout closes even when no unit was stored.
            Close();
        }
    }
}
