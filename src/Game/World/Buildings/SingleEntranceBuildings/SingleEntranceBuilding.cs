/*
 * Base class for buildings that serve each unit once: subclasses check ValidUnit, then call
 * Entered to add the unit to unitsEntered. When clearOnWeekEnd is set at Start, the list is
 * emptied at each week end, so units can visit again. Open and OpenBuilding forward only the
 * active unit to Building.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.World.Buildings.SingleEntranceBuildings
{
    public abstract class SingleEntranceBuilding : Building
    {
        [SerializeField] public bool clearOnWeekEnd;

        public List<Unit> unitsEntered = new();

        protected override void Awake()
        {
            base.Awake();
            // Keeps the list non-null if serialization left it null.
            unitsEntered ??= new List<Unit>();
        }

        protected override void Start()
        {
            base.Start();
            
            if (clearOnWeekEnd)
            {
                TurnManager.Instance.OnWeekEnd += TurnManagerOnWeekEnd;
            }
        }

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            base.Open(unit);
        }

        protected override void OpenBuilding(Unit unit)
        {
            if (WorldManager.ActiveUnit == null || unit.gameObject.GetInstanceID() !=
                WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            base.OpenBuilding(unit);
        }

        private void TurnManagerOnWeekEnd()
        {
            unitsEntered.Clear();
        }

        protected void Entered(Unit unit)
        {
            unitsEntered.Add(unit);
        }
        
        public virtual bool ValidUnit(Unit unit)
        {
            // A unit qualifies only if it has a hero and is not yet in unitsEntered. Entered does
            // not check for duplicates itself.
            return unit.hero && unitsEntered.All(x => x != unit);
        }
    }
}
