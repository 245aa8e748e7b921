/*
 * One of the castle's two unit rows. It extends the creature slots view with a hero view and a
 * link back to the units view that owns both rows. The row holds one subscription to its unit's
 * change event: Clear removes it, Init adds it for the new unit, and each change redraws both the
 * hero and the creatures.
 */
using System.Linq;
using Game.World.Players.Units;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.Units
{
    public class CastleUnitView : UnitCreaturesView
    {
        CastleUnitsView _castleUnitsView;
        Unit _unit;
        [SerializeField] public CastleUnitHeroView castleUnitHeroView;
        public bool creaturesCanBeLeftWithoutHero;
        public int minimumUnitsWithHero;

        public void Init(CastleUnitsView castleUnitsView, Unit unit)
        {
            _castleUnitsView = castleUnitsView;
            // Clear must run before _unit is replaced, so that the handler removed is the old
            // unit's.
            Clear();
            _unit = unit;

            if (_unit != null)
            {
                _unit.OnUnitsChanged += UnitOnUnitsChanged;
            }
            castleUnitHeroView.Init(unit, this);
            // With a single argument, this resolves to the base view's Init, which draws the
            // creature slots.
            Init(unit);
        }

        public bool CanSetUnit(Unit unit)
        {
            if (unit != null && unit.hero == null && creaturesCanBeLeftWithoutHero == false)
            {
                // When creatures may not stay without a hero, a heroless unit fits only if every
                // creature slot is null; one remaining stack makes it false.
                return unit.creatures.Count(x => x != null) == 0;
            }

            return true;
        }

        public void Swap(CastleUnitView castleUnitView)
        {
            _castleUnitsView.SwapHeroes();
        }

        public void Clear()
        {
            if (_unit != null)
            {
                _unit.OnUnitsChanged -= UnitOnUnitsChanged;
            }
        }

        void UnitOnUnitsChanged(Unit unit)
        {
            castleUnitHeroView.Init(unit, this);
            Init(unit);
        }
    }
}
