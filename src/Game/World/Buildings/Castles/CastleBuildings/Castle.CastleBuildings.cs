/*
 * Defines the castle building kinds, each paired with a data class that returns its own serialized
 * per-level list and with a level-data class. Creature barracks build up a stock of creatures
 * weekly, plus extra growth from a companion building, and sell them into the castle's units. The
 * hero barracks offers a random shortlist of heroes. The market converts resources at configured
 * rates. Mines and the town hall add resources when turns end. The unit modifier and wall
 * buildings attach battle modifiers to units in the castle. Turn-driven buildings subscribe to
 * TurnManager in Init and unsubscribe in Destroy, while the modifier buildings listen to castle
 * unit events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace Game.World.Buildings.Castles.CastleBuildings
{
    /// <summary>
    /// Keeps a stock of creatures for sale in unitsCount, which grows by CountPerWeek at each week
    /// end once the level is above 0, and also at each level-up.
    /// </summary>
    [Serializable]
    public class CreatureBarracksBuilding : CastleBuilding
    {
        /// <summary>
        /// Creatures available to buy, serialized with the building; the growth handlers raise it,
        /// and BuyUnits and SetCount lower or overwrite it.
        /// </summary>
        [SerializeField] private int unitsCount;
        /// <summary>
        /// Resolved through the base GetLevelData on every access, so it follows level changes
        /// without caching.
        /// </summary>
        private CreatureBarracksBuildingLevelData BuildingData => GetLevelData<CreatureBarracksBuildingLevelData>();
        /// <summary>
        /// May be null, in which case CountPerWeek adds no extra growth.
        /// </summary>
        private ExtraCreatureGrowCastleBuilding ExtraCreatureGrowCastleBuilding =>
            castle.GetBuildingByType<ExtraCreatureGrowCastleBuilding>();

        public CreatureData GetCreatureData()
        {
            return BuildingData.creatureData;
        }

        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);
            // The week-end handler is removed again in Destroy, so every Init needs a matching
            // Destroy to avoid growth from a discarded building.
            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd += TurnManagerOnWeekEnd;
            OnLevelUp += _OnLevelUp;
        }
        public override void Destroy()
        {
            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd -= TurnManagerOnWeekEnd;
        }

        /// <summary>
        /// A level-up adds one week's growth at once, using CountPerWeek as it stands when the
        /// event fires.
        /// </summary>
        private void _OnLevelUp(CastleBuilding castlebuilding)
        {
            unitsCount += CountPerWeek();
        }
        private void TurnManagerOnWeekEnd()
        {
            // A level-0 barracks gains nothing at week end.
            if (level > 0)
            {
                unitsCount += CountPerWeek();
            }
        }

        public int Count()
        {
            return unitsCount;
        }

        public void SetCount(int setCount)
        {
            unitsCount = setCount;
        }

        /// <summary>
        /// Sums the level's base growth with the companion building's bonus for this barracks type;
        /// e.g. unitsPerWeek 8 plus an extra grow of 3 gives 11.
        /// </summary>
        public int CountPerWeek()
        {
            var extraUnits = 0;
            if (ExtraCreatureGrowCastleBuilding != null)
            {
                extraUnits = ExtraCreatureGrowCastleBuilding.GetExtraCount(castleBuildingType);
            }

            return BuildingData.unitsPerWeek + extraUnits;
        }

        public void BuyUnits(int amount)
        {
            // Level 0 sells nothing.
            if (level < 1)
            {
                return;
            }

            var creature = GetCreatureData();
            // The purchase limit comes from ResourceCalculator, given the creature cost, the
            // owner's resources and the current stock.
            var count = ResourceCalculator.GetCount(creature.cost, castle.owner.ResourceInventory.resourceValues, unitsCount);
            // A negative amount means buy as many as allowed, e.g. -1 with a limit of 6 becomes 6.
            if (amount < 0)
            {
                amount = count;
            }

            // Requests above the limit are cut down, e.g. 9 becomes 6 when the limit is 6.
            if (amount > count)
            {
                amount = count;
            }

            // Stops here when the limit is 0, so nothing is paid and Updated is not raised.
            if (amount < 1)
            {
                return;
            }

            var cost = ResourceCalculator.GetCost(creature.cost, amount);
            // The defending unit is tried first, and a false result from AddCreature lets the
            // entrance unit try. Payment and the stock reduction happen only in the branch whose
            // unit accepted the creatures.
            if (castle.DefendingUnit != null && castle.DefendingUnit.AddCreature(creature, amount, false))
            {
                castle.DefendingUnit.UnitsChanged();
                castle.owner.ResourceInventory.Buy(cost);
                unitsCount -= amount;
            }
            else if (castle.EntranceUnit != null && castle.EntranceUnit.AddCreature(creature, amount, false))
            {
                castle.EntranceUnit.UnitsChanged();
                castle.owner.ResourceInventory.Buy(cost);
                unitsCount -= amount;
            }

            // Raised after the attempt even when neither unit accepted the creatures.
            Updated();
        }

        /// <summary>
        /// Merges into an existing stack with the same creature name, otherwise places a new stack
        /// in the first null slot; returns false when there is neither a match nor a free slot.
        /// </summary>
        private bool AddToUnit(Unit unit, CreatureData creatureData, int amount)
        {
            // The leading x test skips empty entries before creatureData is read.
            var creature = unit.creatures.FirstOrDefault(x => x && x.creatureData.creatureName == creatureData.creatureName);
            if (creature != null)
            {
                creature.count += amount;
                return true;
            }

            var emptySlot = -1;
            for (var i = 0; i < unit.creatures.Length; i++)
            {
                if (unit.creatures[i] == null)
                {
                    emptySlot = i;
                    break;
                }
            }

            if (emptySlot > -1)
            {
                unit.creatures[emptySlot] = Creature.Create(creatureData, amount);
                return true;
            }

            return false;
        }
    }
    
    /// <summary>
    /// Supplies the barracks' own level list; Cast throws if TLevelData is not compatible with
    /// CreatureBarracksBuildingLevelData.
    /// </summary>
    [Serializable]
    public class CreatureBarracksBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<CreatureBarracksBuildingLevelData> creaturesLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return creaturesLevelData.Cast<TLevelData>().ToList();
        }

        /// <summary>
        /// Returns true, as every data class in this file does.
        /// </summary>
        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class CreatureBarracksBuildingLevelData : CastleBuildingLevelData
    {
        public CreatureData creatureData;
        /// <summary>
        /// Growth added per week end and per level-up at this level, before any bonus.
        /// </summary>
        public int unitsPerWeek;
    }

    /// <summary>
    /// Boosts other barracks: for a given barracks type it returns the unitsPerWeek of its level's
    /// first matching entry, or 0.
    /// </summary>
    public class ExtraCreatureGrowCastleBuilding : CastleBuilding
    {
        private ExtraCreatureGrowCastleBuildingLevelData BuildingData => GetLevelData<ExtraCreatureGrowCastleBuildingLevelData>();

        public int GetExtraCount(CastleBuildingType castleBuildingType)
        {
            // Level 0 gives no bonus.
            if (level < 1)
            {
                return 0;
            }

            // Only the first entry for a type counts; later duplicates are ignored.
            var extraCreatureGrow = BuildingData.extraCreatureGrows
                .FirstOrDefault(x => x.castleBuildingType == castleBuildingType);


            return extraCreatureGrow?.unitsPerWeek ?? 0;
        }
    }

    public class ExtraCreatureGrowCastleBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<ExtraCreatureGrowCastleBuildingLevelData> creaturesLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return creaturesLevelData.Cast<TLevelData>().ToList();
        }

        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class ExtraCreatureGrowCastleBuildingLevelData : CastleBuildingLevelData
    {
        /// <summary>
        /// Starts empty, so a level without entries gives no bonus.
        /// </summary>
        public List<ExtraCreatureGrow> extraCreatureGrows = new List<ExtraCreatureGrow>();
    }

    [Serializable]
    public class ExtraCreatureGrow
    {
        public CastleBuildingType castleBuildingType;
        public int unitsPerWeek;
    }

    /// <summary>
    /// Offers up to four randomly drawn heroes the owner does not already have; the shortlist is
    /// redrawn at each week end and pruned as heroes join the owner.
    /// </summary>
    public class HeroBarracksBuilding : CastleBuilding
    {
        /// <summary>
        /// Shortlist of recruitable heroes; null until the first RefreshList, which Init calls.
        /// </summary>
        private List<Players.Units.UnitData> unitsToBuy;

        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);
            RefreshList();
            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd += TurnManagerOnWeekEnd;
        }

        public override void Destroy()
        {
            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd -= TurnManagerOnWeekEnd;
        }

        private void TurnManagerOnWeekEnd()
        {
            RefreshList();
        }

        /// <summary>
        /// Prunes the shortlist before returning it, so heroes the owner has gained since the last
        /// draw drop out.
        /// </summary>
        public List<Players.Units.UnitData> GetUnitsToRecruit()
        {
            RefreshCurrentList();
            return unitsToBuy;
        }

        private void RefreshList()
        {
            // Ordering by a fresh Guid per element shuffles the candidates; Take(4) keeps at most
            // four, fewer when fewer qualify.
            unitsToBuy = GetAvailableUnitsToRecruit().OrderBy(x => Guid.NewGuid()).Take(4).ToList();
        }

        public void RefreshCurrentList()
        {
            if (unitsToBuy == null)
            {
                RefreshList();
                return;
            }

            // Keeps only entries whose id matches none of the owner's units and draws no
            // replacements, so the list can shrink until the next week end.
            unitsToBuy = unitsToBuy
                .Where(x => castle.owner.GetUnits(false).All(z => z.unitData != null && z.unitData.id != x.id)).Take(4).ToList();
        }

        private List<Players.Units.UnitData> GetAvailableUnitsToRecruit()
        {
            // Candidates are the level's units, minus heroes whose id the owner already has and
            // entries without a prefab.
            return GetLevelData<HeroBarracksBuildingLevelData>().units
                .Where(x =>
                    castle.owner.GetUnits(false)
                        .All(z => z.unitData != null && z.unitData.id != x.id)
                    && x.prefab != null
                ).ToList();
        }

        /// <summary>
        /// Checks for a non-null unit, room in the castle and an affordable cost; membership in the
        /// shortlist is not checked.
        /// </summary>
        public bool CanRecruit(Players.Units.UnitData unitData)
        {
            return unitData != null
                   && castle.CanAddUnit()
                   && castle.owner.ResourceInventory.CanBuy(unitData.cost);
        }

        public void Recruit(Players.Units.UnitData unitData)
        {
            if (!CanRecruit(unitData))
            {
                return;
            }

            // A unit data without a prefab is rejected before any payment.
            if (unitData.prefab == null)
            {
                return;
            }

            // Payment comes first. The hero is then created under the owner's transform, set
            // inactive, initialized, given its starting owner and registered with both the owner
            // and the castle.
            castle.owner.ResourceInventory.Buy(unitData.cost);

            var unit = UnityEngine.Object.Instantiate(unitData.prefab, castle.owner.transform);
            unit.SetActive(false);
            unit.Init(unitData);
            unit.BaseWorldObject.SetStartOwner(castle.owner);
            castle.owner.AddUnit(unit);
            castle.AddUnit(unit);

            // Drops the newly recruited hero from the shortlist.
            RefreshCurrentList();
        }
    }

    public class HeroBarracksBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<HeroBarracksBuildingLevelData> heroLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return heroLevelData.Cast<TLevelData>().ToList();
        }

        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class HeroBarracksBuildingLevelData : CastleBuildingLevelData
    {
        public List<Players.Units.UnitData> units;
    }

    /// <summary>
    /// Converts one resource into another at a per-pair rate from the level data, falling back to
    /// resourceRate. The Get methods fill in the source or target amount of a pending trade, and
    /// Trade applies it.
    /// </summary>
    public class MarketCastleBuilding : CastleBuilding
    {
        public MarketCastleBuildingLevelData BuildingData => GetLevelData<MarketCastleBuildingLevelData>();

        /// <summary>
        /// Applies the amounts as given; no rate or limit is checked here.
        /// </summary>
        public void Trade(ResourceValue from, ResourceValue to)
        {
            castle.owner.ResourceInventory.Remove(from);
            castle.owner.ResourceInventory.Add(to);
        }

        public float GetRate(ResourceValue fromResource, ResourceValue toResource)
        {
            // The first entry matching both resource types wins, e.g. a rate of 0.5 means 10 of
            // the source buys 5 of the target.
            var rate = BuildingData.resourceTradeRates
                .FirstOrDefault(x => x.fromResource.resourceType == fromResource.resourceData.resourceType &&
                                     x.to.resourceType == toResource.resourceData.resourceType);


            // With no matching pair, the level's general resourceRate applies.
            return rate?.rate ?? BuildingData.resourceRate;
        }

        /// <summary>
        /// Sets the target from the source, rounding down: 7 at rate 0.5 gives 3.
        /// </summary>
        public void GetToCount(ResourceValue fromResource, ResourceValue toResource)
        {
            var rate = GetRate(fromResource, toResource);

            // A zero source gives a zero target straight away.
            if (fromResource.value == 0)
            {
                toResource.value = 0;
                return;
            }

            toResource.value = Mathf.FloorToInt(fromResource.value * rate);
        }

        /// <summary>
        /// Works backwards from the target. It caps the target at GetMax, then sets the source to
        /// the smallest whole amount that covers it; e.g. at rate 0.3 a target of 2 needs 2 / 0.3 =
        /// 6.67, so the source becomes 7.
        /// </summary>
        public void GetFromCount(ResourceValue fromResource, ResourceValue toResource)
        {
            var rate = GetRate(fromResource, toResource);
            var max = GetMax(fromResource, toResource);
            if (toResource.value > max)
            {
                toResource.value = max;
            }

            fromResource.value = Mathf.CeilToInt(toResource.value / rate);

            // If the source comes out as 0, the target is reset to 0 so that both sides agree.
            if (fromResource.value == 0)
            {
                toResource.value = 0;
            }
        }

        /// <summary>
        /// Largest target amount that the owner's whole stock of the source can buy, rounded down;
        /// e.g. 9 held at rate 0.5 gives 4.
        /// </summary>
        public float GetMax(ResourceValue fromResource, ResourceValue toResource)
        {
            var rate = GetRate(fromResource, toResource);
                
            // When the inventory indexer returns null, the owner's stock counts as 0.
            return Mathf.FloorToInt((castle.owner.ResourceInventory[fromResource.resourceData.resourceType]?.value ?? 0) *
                                    rate);
        }

        /// <summary>
        /// Owner's current stock of the resource, or 0 when the indexer returns null.
        /// </summary>
        public float GetCount(ResourceValue fromResource)
        {
            return castle.owner.ResourceInventory[fromResource.resourceData.resourceType]?.value ?? 0;
        }
    }

    public class MarketCastleBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<MarketCastleBuildingLevelData> marketCastleBuildingLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return marketCastleBuildingLevelData.Cast<TLevelData>().ToList();
        }

        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class MarketCastleBuildingLevelData : CastleBuildingLevelData
    {
        /// <summary>
        /// Pair-specific rates, checked before the general resourceRate.
        /// </summary>
        public List<ResourceTradeRate> resourceTradeRates;
        public float resourceRate;
    }

    [Serializable]
    public class ResourceTradeRate
    {
        public ResourceData fromResource;
        public ResourceData to;
        public float rate;
    }

    /// <summary>
    /// Adds the level data's daily and weekly resources to the owner. Subscription happens either
    /// in Init for a mine that is already at level 1 or higher, or in LevelUp on the step to
    /// exactly level 1, so the handlers are attached once.
    /// </summary>
    public class MineCastleBuilding : CastleBuilding
    {
        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);
            // Covers a mine loaded already built at level 1 or higher.
            if (level >= 1)
            {
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnDayEnd += TurnManagerOnDayEnd;
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd +=
                    TurnManagerOnWeekEnd;
            }
        }
        public override void Destroy()
        {
            // Mirrors the subscribe condition: a level-0 mine never subscribed, so there is
            // nothing to remove.
            if (level >= 1)
            {
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnDayEnd -= TurnManagerOnDayEnd;
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd -=
                    TurnManagerOnWeekEnd;
            }
        }

        protected override void LevelUp()
        {
            base.LevelUp();
            // Later level-ups keep the existing handlers, which re-read the level data on every
            // event.
            if (level == 1)
            {
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnDayEnd += TurnManagerOnDayEnd;
                MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnWeekEnd +=
                    TurnManagerOnWeekEnd;
            }
        }
        
        private void TurnManagerOnDayEnd()
        {
            // Level data is fetched at each day end, so a level change takes effect at the next
            // event.
            var building = GetLevelData<MineCastleBuildingLevelData>();

            AddResources(building.resourcesPerDay);
        }

        private void TurnManagerOnWeekEnd()
        {
            var building = GetLevelData<MineCastleBuildingLevelData>();

            AddResources(building.resourcesPerWeek);
        }

        private void AddResources(ResourceContainer resourceContainer)
        {
            castle.owner.ResourceInventory.Add(resourceContainer);
        }
    }

    public class MineCastleBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<MineCastleBuildingLevelData> mineLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return mineLevelData.Cast<TLevelData>().ToList();
        }

        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class MineCastleBuildingLevelData : CastleBuildingLevelData
    {
        public ResourceContainer resourcesPerDay;
        public ResourceContainer resourcesPerWeek;
    }

    /// <summary>
    /// Adds the level data's resourcesPerWeek container to the owner at every day end, starting
    /// from Init, with no level check.
    /// </summary>
    public class TownHallBuilding : CastleBuilding
    {
        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);

            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnDayEnd += TurnManagerOnDayEnd;
        }

        private void TurnManagerOnDayEnd()
        {
            var building = GetLevelData<TownHallBuildingLevelData>();

            AddResources(building.resourcesPerWeek);
        }

        private void AddResources(ResourceContainer resourceContainer)
        {
            castle.owner.ResourceInventory.Add(resourceContainer);
        }

        public override void Destroy()
        {
            // Removes the day-end handler added in Init.
            MonoBehaviourSingleton<Game.World.GameManagers.TurnManager>.Instance.OnDayEnd -= TurnManagerOnDayEnd;
        }
    }

    public class TownHallBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<TownHallBuildingLevelData> townHallLevelData;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return townHallLevelData.Cast<TLevelData>().ToList();
        }

        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class TownHallBuildingLevelData : CastleBuildingLevelData
    {
        public ResourceContainer resourcesPerWeek;
    }

    /// <summary>
    /// Applies its level's battle modifiers to units that enter the castle or are added as
    /// defenders while its level is 1 or higher, and on each level-up to the units already present.
    /// </summary>
    public class UnitModifierCastleBuilding : CastleBuilding
    {
        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);
            castle.OnUnitEnter += CastleOnUnitEnter;
            castle.OnAddDefendingUnit += CastleOnUnitEnter;
        }

        private void CastleOnUnitEnter(Unit unit)
        {
            // At level 0, or for a missing unit, nothing is applied.
            if (level < 1 || unit == null)
            {
                return;
            }

            Add(unit);
        }

        protected override void LevelUp()
        {
            base.LevelUp();

            // Units already in the castle missed the enter events, so they are handled here.
            if (castle.DefendingUnit != null)
            {
                Add(castle.DefendingUnit);
            }

            if (castle.EntranceUnit != null)
            {
                Add(castle.EntranceUnit);
            }
        }

        private void Add(Unit unit)
        {
            var unitModifierCastleBuildingLevelData = GetLevelData<UnitModifierCastleBuildingLevelData>();
            // The modifiers are re-read from the level data each time, so later calls use the
            // current level's list.
            unit.AddBattleUnitModifier(unitModifierCastleBuildingLevelData.battleUnitModifiers);
        }
    }
    
    public class UnitModifierCastleBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<UnitModifierCastleBuildingLevelData> unitModifierCastleBuildingLevelDatas;

        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return unitModifierCastleBuildingLevelDatas.Cast<TLevelData>().ToList();
        }
        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class UnitModifierCastleBuildingLevelData : CastleBuildingLevelData
    {
        public List<Battle.BattleUnits.Modifiers.BattleUnitModifier> battleUnitModifiers;
    }

    /// <summary>
    /// Gives units in the castle the wall modifier from its level data, and strips it when they
    /// leave or stop defending.
    /// </summary>
    public class WallCastleBuilding : CastleBuilding
    {
        public override void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            base.Init(castle, castleBuildingData);
            castle.OnUnitEnter += CastleOnUnitEnter;
            castle.OnUnitLeave += CastleOnUnitLeave;
            castle.OnAddDefendingUnit += CastleOnUnitEnter;
            castle.OnRemoveDefendingUnit += CastleOnUnitLeave;
        }

        private void CastleOnUnitEnter(Unit unit)
        {
            if (level < 1 || unit == null)
            {
                return;
            }

            Add(unit);
        }

        private void CastleOnUnitLeave(Unit unit)
        {
            // At level 0, or for a missing unit, nothing is removed.
            if (level < 1 || unit == null)
            {
                return;
            }

            Remove(unit);
        }

        /// <summary>
        /// Refreshes the wall modifier on the units already present, so they carry the new level's
        /// modifier.
        /// </summary>
        protected override void LevelUp()
        {
            base.LevelUp();

            if (castle.DefendingUnit != null)
            {
                Add(castle.DefendingUnit);
            }

            if (castle.EntranceUnit != null)
            {
                Add(castle.EntranceUnit);
            }
        }

        private void Add(Unit unit)
        {
            if (unit == null)
            {
                return;
            }
            // Removing first stops wall modifiers from piling up across repeated enters and
            // level-ups.
            Remove(unit);

            var wallCastleBuilding = GetLevelData<WallCastleBuildingLevelData>();
            // A level without a modifier leaves the unit with no wall modifier.
            if (wallCastleBuilding.defenceWallModifier != null)
            {
                unit.AddBattleUnitModifier(wallCastleBuilding.defenceWallModifier);
            }
        }

        private void Remove(Unit unit)
        {
            // Nothing to do for a missing unit or an empty modifier list.
            if (unit == null || unit.battleUnitModifiers == null || unit.battleUnitModifiers.Count == 0)
            {
                return;
            }

            if (unit.battleUnitModifiers != null)
            {
                // Matches the exact type DefenceWallModifier, so instances of subclasses are left
                // in place; the matches are copied with ToList before being passed on.
                var modifiersToRemove = unit.battleUnitModifiers.Where(x =>
                        x != null && x.GetType() == typeof(Battle.BattleUnits.Modifiers.DefenceWallModifier))
                    .ToList();
                unit.RemoveBattleUnitModifier(modifiersToRemove);
            }
        }
    }

    public class WallCastleBuildingData : CastleBuildingData
    {
        [SerializeField] protected List<WallCastleBuildingLevelData> wallCastleBuildingLevelData;
        public override List<TLevelData> GetLevelData<TLevelData>()
        {
            return wallCastleBuildingLevelData.Cast<TLevelData>().ToList();
        }
        protected override bool HideDefaultLevelData()
        {
            return true;
        }
    }

    [Serializable]
    public class WallCastleBuildingLevelData : CastleBuildingLevelData
    {
        /// <summary>
        /// Modifier given to units in the castle at this level; may be null.
        /// </summary>
        public Game.Battle.BattleUnits.Modifiers.DefenceWallModifier defenceWallModifier;
    }
}
