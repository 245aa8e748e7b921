/*
 * Runs a map building that sells one creature type from a stock refilled to unitsPerWeek in Awake
 * and at each week end. Only WorldManager's active unit may open it; opening records that unit and
 * Close clears it. BuyUnits charges the recorded unit's owner and adds creatures to the unit, and
 * AI-owned units buy as soon as they open it. SiShouldEnter tests any unit without changing the
 * recorded one.
 */
using System.Linq;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace Game.World.Buildings.CreatureBarracksBuildings
{
    public class CreatureBarracksWorldBuilding : Building
    {
        [SerializeField]
        public int unitsCount;
        [SerializeField]
        private int unitsPerWeek;
    
        [SerializeField]
        private CreatureData creatureData;

        private Unit _accessingUnit;

        public CreatureBarracksWorldBuildingData BuildingData => buildingData as CreatureBarracksWorldBuildingData;

        protected override bool CanSetOwner => false;
    
        protected override void Awake()
        {
            base.Awake();
            unitsCount = unitsPerWeek;
        }


        protected override void Start()
        {
            MonoBehaviourSingleton<TurnManager>.Instance.OnWeekEnd += TurnManagerOnWeekEnd;
            base.Start();
        }

        private void TurnManagerOnWeekEnd()
        {
            unitsCount = unitsPerWeek;
        }
    
        public int Count()
        {
            return unitsCount;
        }
    
        public int CountPerWeek()
        {
            return unitsPerWeek;
        }

        public override void Open(Unit unit)
        {
            if (WorldManager.ActiveUnit == null)
                return;
            
            // Compares GameObject instance IDs, so only the active unit gets in.
            if (unit.gameObject.GetInstanceID() != WorldManager.ActiveUnit.gameObject.GetInstanceID())
                return;
            
            _accessingUnit = unit;
            base.Open(unit);
        }

        protected override void OpenBuilding(Unit unit)
        {
            if (WorldManager.ActiveUnit == null)
                return;
            
            if (unit.gameObject.GetInstanceID() != WorldManager.ActiveUnit.gameObject.GetInstanceID())
                return;
            
            _accessingUnit = unit;
            base.OpenBuilding(unit);
            // AI players buy straight away with the default amount.
            if (unit.Player.playerData.isAi)
                BuyUnits();
        }

        public override void Close()
        {
            _accessingUnit = null;
            base.Close();
        }

        /// <summary>
        /// Reads the recorded unit's owner, so a unit must be recorded first.
        /// </summary>
        public ResourceInventory PlayerResourceInventory => _accessingUnit.BaseWorldObject.GetOwner()
            .ResourceInventory;
        
        /// <summary>
        /// A negative amount lets ResourceCalculator.GetCount derive a count from the creature
        /// cost, the owner's resources and the stock; a result below 1 ends the call. Resources and
        /// stock change only when AddCreature accepts the creatures. An explicit amount is not
        /// checked against unitsCount here.
        /// </summary>
        public void BuyUnits(int amount = -1)
        {
            if (_accessingUnit == default)
                return;
        
            if (amount < 0)
                amount = ResourceCalculator.GetCount(creatureData.cost, PlayerResourceInventory.resourceValues, unitsCount);
            
            if (amount < 1)
                return;
            
            var cost = ResourceCalculator.GetCost(creatureData.cost, amount);
            if (_accessingUnit.AddCreature(creatureData, amount, false)) 
            {
                PlayerResourceInventory.Buy(cost);
                unitsCount -= amount;
            }
        }

        public CreatureData GetCreatureData()
        {
            return creatureData;
        }

        /// <summary>
        /// Swaps in the candidate so PlayerResourceInventory reads its owner, then restores the
        /// previous unit. A null unit stops the check before that property is read, and a default
        /// creature entry counts as a free slot.
        /// </summary>
        public bool SiShouldEnter(Unit unit)
        {
            var oldUnit = _accessingUnit;
            _accessingUnit = unit;
            var shouldEnter = unitsCount > 0 && unit != default && (unit.creatures.Any(x => x == default) ||
                                             unit.creatures.Any(x => x.creatureData.id == creatureData.id)) &&
                              ResourceCalculator.GetCount(creatureData.cost, PlayerResourceInventory.resourceValues,
                                  unitsCount) > 0;
            _accessingUnit = oldUnit;
            return shouldEnter;
        }
    }
}
