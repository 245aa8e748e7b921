/*
 * Saves a map unit and rebuilds it from that data: its creature slots, optional hero with
 * statistics and learned skills, inventory, equipment, skill points, remaining movement points and
 * battle modifiers. Save stores game definitions as ids. Load resolves each id back through the
 * GameObjectManager registries, skipping entries that no longer resolve or leaving them null. Load
 * first calls Init with the unit data, hero data and creature list, then restores world-object
 * state and registers the unit with its player. It then fills inventory, equipment, skill points,
 * modifiers and hero details, and sets movement points last, after marking the navigation agent as
 * loaded. Creature and equipment records carry explicit slot indexes, while inventory records
 * depend on list order.
 */
using Game.Battle.BattleUnits.Modifiers;
using Game.World;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.Inventories.Artifacts;
using Game.World.Players.Units.UnitSkills;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class UnitSaveItemData : BaseWorldObjectSaveItemData
    {
        public int unitDataId;
        public HeroSaveItemData heroSaveItemData;
        public List<CreatureSaveItemData> creatureSaveItems;
        public List<CreatureLearnedSkillSaveItemData> creatureLearnedSkillsList;
        public InventorySaveItemData inventorySaveItemData;
        public EquipmentsSaveItemData equipmentsSaveItemData;
        public int skillPoints;
        public float movementPointsLeft;
        /// <summary>
        /// Ids of the unit's battle modifiers, resolved back through the registry on load.
        /// </summary>
        public List<int> unitModifiers;
        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Only unit data that has a prefab qualifies; if none matches, nothing is instantiated
            // and null is returned.
            UnitData unitData = MonoBehaviourSingleton<GameObjectManager>.Instance.unitData.FirstOrDefault(x => x.id == this.unitDataId && x.prefab != null);

            if (unitData == null)
                return null;

            Unit unit = MonoBehaviour.Instantiate(unitData.prefab);

            Load(unit, units);

            return unit.gameObject;
        }
        public void Save(SaveItem saveItem, Unit unit)
        {
            Save(saveItem, unit.BaseWorldObject);

            unitDataId = unit.unitData.id;

            SaveCreatures(unit);

            SaveHero(unit);

            inventorySaveItemData = new InventorySaveItemData();
            inventorySaveItemData.Save(unit.inventory);

            equipmentsSaveItemData = new EquipmentsSaveItemData();
            equipmentsSaveItemData.Save(unit.equipment);

            movementPointsLeft = unit.turnBasedNavAgent.GetMovementPointsLeft();

            // Skill points are stored only when the unit has a skill tree; otherwise the field
            // stays 0.
            if (unit.skillTree != null)
                skillPoints = unit.skillTree.skillPoints;

            unitModifiers = unit.battleUnitModifiers.Select(x => x.id).ToList();
        }
        public void Load(Unit unit, Dictionary<Guid, Unit> units)
        {
            // Unlike Spawn, this lookup does not require a prefab, so any unit data with a
            // matching id is used.
            var unitData = MonoBehaviourSingleton<GameObjectManager>.Instance.unitData.FirstOrDefault(x => x.id == this.unitDataId);

            // Init receives the hero definition, which is null when no hero was saved, and the
            // creatures in slot order, with null marking empty slots.
            unit.Init(unitData, GetHeroData(), LoadCreatures());

            Load(unit.BaseWorldObject, units);
            unit.Player.AddUnit(unit);

            if (inventorySaveItemData != null)
            {
                // A missing inventory or equipment object is created first, so the saved slots
                // have something to fill.
                if (unit.inventory == null)
                    unit.inventory = new Inventory();

                inventorySaveItemData.Load(unit.inventory);
            }
            if (equipmentsSaveItemData != null)
            {
                if (unit.equipment == null)
                    unit.equipment = new Equipment();

                equipmentsSaveItemData.Load(unit.equipment);
            }
            if (unit.skillTree != null)
                unit.skillTree.skillPoints = skillPoints;

            // Saved modifier ids whose modifier is not in the registry are skipped.
            if (unitModifiers != null)
                unit.AddBattleUnitModifier(unitModifiers
                    .Select(id => MonoBehaviourSingleton<GameObjectManager>.Instance.battleUnitModifiers.FirstOrDefault(x => x != null && x.id == id))
                    .Where(x => x != null).ToList());

            // Applies the saved level, experience, statistics and skill levels to whatever hero
            // the unit holds at this point.
            LoadHero(unit);

            // The hero and every living creature are deactivated; null or dead creature entries
            // are skipped.
            if(unit.hero != null)
                unit.hero.gameObject.SetActive(false);

            foreach (var creature in unit.creatures.Where(x => x != null && x.IsAlive))
            {
                creature.gameObject.SetActive(false);
            }

            // The agent is flagged as loaded before its movement points are set.
            unit.turnBasedNavAgent.isLoaded = true;
            unit.turnBasedNavAgent.SetMovementPointsLeft(movementPointsLeft);
        }
        private void SaveHero(Unit unit)
        {
            // Without a hero, the learned-skill list is not written either, so it stays at
            // whatever value it already had.
            if (unit.hero == null)
            {
                heroSaveItemData = null;
                return;
            }

            var hero = unit.hero;
            heroSaveItemData = new HeroSaveItemData();
            heroSaveItemData.Save(hero);

            // Flattens skill trees into branches and then skills, keeping only skills above level
            // 0; untrained skills are not stored and keep their default level on load.
            List<UnitSkill> unitLearnedSkills = unit.skillTree.unitSkillTrees.SelectMany(x => x.unitSkillBranches).SelectMany(x => x.unitSkills).Where(x => x.level > 0).ToList();

            creatureLearnedSkillsList = new List<CreatureLearnedSkillSaveItemData>();
            foreach (var creatureLearnedSkill in unitLearnedSkills)
            {
                creatureLearnedSkillsList.Add(new CreatureLearnedSkillSaveItemData()
                {
                    id = creatureLearnedSkill.id,
                    level = creatureLearnedSkill.level
                });
            }
        }
        private void LoadHero(Unit unit)
        {
            var hero = unit.hero;
            if (hero == null || heroSaveItemData == null)
                return;

            heroSaveItemData.Load(hero);

            // Every skill in the tree, trained or not, can match a saved id.
            List<UnitSkill> unitSkills = unit.skillTree.unitSkillTrees.SelectMany(x => x.unitSkillBranches).SelectMany(x => x.unitSkills).ToList();

            hero.gameObject.SetActive(false);

            if (creatureLearnedSkillsList != null)
                foreach (var creatureLearnedSkill in creatureLearnedSkillsList)
                {
                    // A saved skill whose id no longer exists in the tree is skipped.
                    var neededSkill = unitSkills.FirstOrDefault(x => x.id == creatureLearnedSkill.id);

                    if (neededSkill == null)
                        continue;

                    neededSkill.level = creatureLearnedSkill.level;
                }
        }
        private HeroData GetHeroData()
        {
            if (heroSaveItemData == null)
                return null;

            return MonoBehaviourSingleton<GameObjectManager>.Instance.heroData.FirstOrDefault(x => x != null && x.id == heroSaveItemData.id);
        }
        private void SaveCreatures(Unit unit)
        {
            creatureSaveItems = new List<CreatureSaveItemData>();

            // The slot counter advances for empty positions too, so it equals the index in
            // unit.creatures. Example: creatures [A, null, B] produce records with slots 0, 1 and
            // 2, with the middle one marked empty.
            int slot = 0;
            foreach (var creature in unit.creatures)
            {
                if (creature == null)
                {
                    creatureSaveItems.Add(new CreatureSaveItemData()
                    {
                        empty = true,
                        slot = slot
                    });
                }
                else
                {
                    creatureSaveItems.Add(new CreatureSaveItemData()
                    {
                        empty = false,
                        id = creature.creatureData.id,
                        count = creature.count,
                        slot = slot
                    });
                }

                slot++;
            }
        }
        private IEnumerable<CreatureCount> LoadCreatures()
        {
            // Records are sorted by slot, an empty record becomes a null entry, and an unknown
            // creature id yields a CreatureCount with null creatureData. The query is deferred and
            // runs only when Init enumerates it.
            return creatureSaveItems.OrderBy(x => x.slot).Select(x =>
            {
                if (x.empty) return null;
                return new CreatureCount()
                {
                    creatureData = MonoBehaviourSingleton<GameObjectManager>.Instance.creatureData.FirstOrDefault(z => z.id == x.id),
                    count = x.count,
                };
            });
        }
    }
    [Serializable]
    public class CreatureSaveItemData
    {
        public bool empty;

        /// <summary>
        /// id and count carry meaning only when empty is false.
        /// </summary>
        public int id;
        public int count;
        public int slot;
    }
    [Serializable]
    public class HeroSaveItemData
    {
        public float experience;

        public int level;

        public int id;

        public Dictionary<StatisticsType, float> statistics;

        public void Save(Hero hero)
        {
            id = hero.heroData.id;
            level = hero.level;
            experience = hero.GetExperience();
            // Statistics are keyed by statistics type; ToDictionary throws if two values share the
            // same type.
            statistics = hero.statistics.values.ToDictionary(x => x.statisticsData.statisticsType, x => x.value);
        }
        public void Load(Hero hero)
        {
            hero.level = level;
            hero.SetExperience(experience);
            hero.statistics.Set(statistics);
        }
    }
    [Serializable]
    public class CreatureLearnedSkillSaveItemData
    {
        public int id;
        public int level;
    }
    [Serializable]
    public class InventorySaveItemData
    {
        public List<InventorySlotSaveItemData> inventorySlotSaveItemData;

        public void Save(Inventory inventory)
        {
            inventorySlotSaveItemData = new List<InventorySlotSaveItemData>();

            // A null inventory is saved as an empty list, which clears every slot on load.
            if (inventory == null)
                return;

            foreach (var slot in inventory.slots)
            {
                if (slot.item == null)
                {
                    inventorySlotSaveItemData.Add(new InventorySlotSaveItemData()
                    {
                        isEmpty = true
                    });
                }
                else
                {
                    inventorySlotSaveItemData.Add(new InventorySlotSaveItemData()
                    {
                        artifactId = slot.item.id,
                        itemCount = slot.itemCount,
                        isEmpty = false
                    });
                }
            }
        }
        public void Load(Inventory inventory)
        {
            int index = 0;
            // Records are matched to slots by list position. Example: 2 records over 5 slots fill
            // slots 0 and 1, and the second loop then clears slots 2 through 4.
            for (index = 0; index < inventorySlotSaveItemData.Count; index++)
            {
                var item = inventorySlotSaveItemData[index];
                if (item.isEmpty)
                {
                    inventory.slots[index].item = null;
                    inventory.slots[index].itemCount = 0;
                }
                else
                {
                    // An artifact id missing from the registry leaves the slot with a null item
                    // but with the saved count.
                    inventory.slots[index].item = MonoBehaviourSingleton<GameObjectManager>.Instance.artifactData.FirstOrDefault(x => x.id == item.artifactId);
                    inventory.slots[index].itemCount = item.itemCount;
                }
            }

            for (; index < inventory.slots.Length; index++)
            {
                inventory.slots[index].item = null;
                inventory.slots[index].itemCount = 0;
            }
        }
    }
    [Serializable]
    public class InventorySlotSaveItemData
    {
        public bool isEmpty;

        public int itemCount;

        public int artifactId;
    }
    [Serializable]
    public class EquipmentsSaveItemData
    {
        public List<EquipmentSlotSaveItemData> equipmentSlotSaveItemData;

        public void Save(Equipment equipment)
        {
            equipmentSlotSaveItemData = new List<EquipmentSlotSaveItemData>();
            // A null equipment is saved as an empty list; on load no slot then finds a record, so
            // every slot is cleared.
            if (equipment == null)
                return;

            int slotIndex = 0;
            foreach (var slot in equipment.Slots)
            {
                if (slot.Item == null)
                {
                    equipmentSlotSaveItemData.Add(new EquipmentSlotSaveItemData()
                    {
                        isEmpty = true,
                        index = slotIndex,
                        equipmentSlotType = slot.EquipmentSlotType
                    });
                }
                else
                {
                    equipmentSlotSaveItemData.Add(new EquipmentSlotSaveItemData()
                    {
                        artifactId = slot.Item.id,
                        itemCount = slot.count,
                        isEmpty = false,
                        index = slotIndex,
                        equipmentSlotType = slot.EquipmentSlotType
                    });
                }

                slotIndex++;
            }
        }
        public void Load(Equipment equipment)
        {
            for (int i = 0; i < equipment.Slots.Length; i++)
            {
                // Records are found by their stored index rather than their list position, and a
                // slot with no record is cleared.
                var slot = equipmentSlotSaveItemData.FirstOrDefault(x => x.index == i);
                if (slot == null || slot.isEmpty)
                {
                    equipment.Slots[i].Item = null;
                    equipment.Slots[i].count = 0;
                }
                else
                {
                    // An artifact id missing from the registry leaves the slot with a null item
                    // but with the saved count.
                    equipment.Slots[i].Item = MonoBehaviourSingleton<GameObjectManager>.Instance.artifactData.FirstOrDefault(x => x.id == slot.artifactId);
                    equipment.Slots[i].count = slot.itemCount;
                }
            }
        }
    }
    [Serializable]
    public class EquipmentSlotSaveItemData
    {
        public bool isEmpty;

        public int artifactId;
        public int itemCount;

        public int index;

        public EquipmentSlotType equipmentSlotType;
    }
}
