/*
 * Shows two units side by side and lets the player swap them or move creatures between them. Each
 * action refreshes both unit info panels afterwards.
 */
using Game.World.Players.Units;
using UI.Menu;
using UI.World.PlayerUnits.UnitUI.Info;
using UnityEngine;

namespace Testowe.ui;

public class ExchangeView : BaseView<ExchangeView>
{
    public UnitInfoView unit1View;
    public UnitInfoView unit2View;
    
    private Unit _unit1;
    private Unit _unit2;

    public void Open(Unit unit1, Unit unit2)
    {
        _unit1 = unit1;
        _unit2 = unit2;
        unit1View.OpenUnitInfo(unit1);
        unit2View.OpenUnitInfo(unit2);
        base.Open();
    }

    public void SwapUnits()
    {
        // The actions do nothing until Open has stored both units.
        if (_unit1 == null || _unit2 == null)
        {
            return;
        }
        _unit1.SwapUnitsWith(_unit2);
        unit1View.OpenUnitInfo(_unit1);
        unit2View.OpenUnitInfo(_unit2);
    }
    
    public void MoveLeft()
    {
        if (_unit1 == null || _unit2 == null)
        {
            return;
        }
        // MoveLeft pulls creatures from the second unit into the first; MoveRight does the
        // reverse.
        _unit1.MoveCreaturesFrom(_unit2, false);
        unit1View.OpenUnitInfo(_unit1);
        unit2View.OpenUnitInfo(_unit2);
    }
    
    public void MoveRight()
    {
        if (_unit1 == null || _unit2 == null)
        {
            return;
        }
        _unit2.MoveCreaturesFrom(_unit1, false);
        unit1View.OpenUnitInfo(_unit1);
        unit2View.OpenUnitInfo(_unit2);
    }
}
