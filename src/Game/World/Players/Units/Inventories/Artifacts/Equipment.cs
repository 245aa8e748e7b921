/*
 * Holds a unit's nine equipment slots and keeps the hero's and creatures' statistics in step with
 * what the slots contain. Init must run first: it stores the unit and gives each slot the
 * ItemChanged callback. After that, every change to a slot's Item passes the old and new artifact
 * to ItemChanged, which subtracts the old bonuses and adds the new ones. Placement is checked from
 * both sides: GetSlotTypes maps an artifact type to the slot types it may use, and each
 * EquipmentSlot refuses any artifact its own IsItemTypeValid rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Artifacts;
using UnityEngine;

namespace Game.World.Players.Units.Inventories.Artifacts
{
    [Serializable]
    public class Equipment
    {
        #region VARIABLES

        /// <summary>
        /// The slots are structs, so the code here changes them in place through array elements;
        /// changes made to a copy would be lost.
        /// </summary>
        [SerializeField] private EquipmentSlot[] values = new EquipmentSlot[9];

        private          Unit                    _unit;

        #endregion

        #region Properties

        public EquipmentSlot[] Slots
        {
            get { return values; }
        }

        #endregion

        /// <summary>
        /// Returns a reference into the array at the slot type's integer value, so a caller can set
        /// Item directly. This assumes slot i was set up with the type whose value is i, whereas
        /// AddItemToEmptySlot reads each slot's stored type.
        /// </summary>
        public ref EquipmentSlot this[EquipmentSlotType equipmentSlotType]
        {
            get { return ref values[(int) equipmentSlotType]; }
        }

        /// <summary>
        /// Collects the equipped artifacts first and then clears each slot. Every clear goes
        /// through the Item setter, so after Init each removed artifact's statistics are
        /// subtracted.
        /// </summary>
        public List<ArtifactData> RemoveAllItems()
        {
            var items = values.Where((x) => x.Item != null)
                .Select((x) => x.Item)
                .ToList();

            for (int i = 0; i < values.Length; i++)
            {
                values[i].Item = null;
            }

            return items;
        }

        public List<ArtifactData> GetAllItems()
        {
            var items = values.Where((x) => x.Item != null)
                .Select((x) => x.Item)
                .ToList();

            return items;
        }

        public void Init(Unit unit)
        {
            _unit = unit;

            for (int i = 0; i < values.Length; i++)
            {
                values[i].Init(ItemChanged);
            }
        }

        /// <summary>
        /// Puts the artifact in the first empty slot, in array order, whose type GetSlotTypes
        /// allows, so a ring artifact fills whichever ring slot comes first. Returns false when
        /// every allowed slot is taken; an unmapped artifact type throws from GetSlotTypes.
        /// </summary>
        public bool AddItemToEmptySlot(ArtifactData artifact)
        {
            var slotTypes = GetSlotTypes(artifact.type);

            for (int i = 0; i < Slots.Length; i++)
            {
                if (!slotTypes.Contains(Slots[i].EquipmentSlotType))
                {
                    continue;
                }

                if (Slots[i].Item != null)
                {
                    continue;
                }

                // Slots returns the array itself, so this changes the stored struct and fires its
                // callback.
                Slots[i].Item = artifact;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the previous artifact's hero and creature statistics, then adds the new one's;
        /// null creatures are skipped, and a null artifact on either side means nothing to undo or
        /// apply.
        /// </summary>
        void ItemChanged(ArtifactData prevItem, ArtifactData currentData)
        {
            if (prevItem != null)
            {
                _unit.hero.statistics.Remove(prevItem.heroStatistics);

                foreach (var creature in _unit.creatures)
                {
                    if (creature != null)
                    {
                        creature.statistics.Remove(prevItem.creatureStatistics);
                    }
                }
            }

            if (currentData != null)
            {
                _unit.hero.statistics.Add(currentData.heroStatistics);

                foreach (var creature in _unit.creatures)
                {
                    if (creature != null)
                    {
                        creature.statistics.Add(currentData.creatureStatistics);
                    }
                }
            }
        }


        /// <summary>
        /// Special artifacts go to Boots; Equipment is the only type mapped to two slots, the left
        /// and right ring.
        /// </summary>
        public static List<EquipmentSlotType> GetSlotTypes(ArtifactType artifactType)
        {
            switch (artifactType)
            {
                case ArtifactType.Weapon:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Weapon};
                case ArtifactType.Offhand:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Offhand};
                case ArtifactType.Equipment:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.LeftRing, EquipmentSlotType.RightRing};
                case ArtifactType.Necklaces:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Necklaces};
                case ArtifactType.Helmet:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Helmet};
                case ArtifactType.Armor:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Armor};
                case ArtifactType.Belt:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Belt};
                case ArtifactType.Special:
                    return new List<EquipmentSlotType>() {EquipmentSlotType.Boots};
                default:
                    throw new ArgumentOutOfRangeException(nameof(artifactType), artifactType, null);
            }
        }
    }


    [Serializable]
    public struct EquipmentSlot
    {
        #region VARIABLES

        [SerializeField] EquipmentSlotType     equipmentSlotType;
        [SerializeField] ArtifactData          item;

        public delegate void ItemChangedDelegate(ArtifactData prevItem, ArtifactData currentData);

        private ItemChangedDelegate _itemChangedDelegate;
        #endregion

        public int count;

        public EquipmentSlotType EquipmentSlotType
        {
            get { return equipmentSlotType; }
        }

        public ArtifactData Item
        {
            get { return item; }
            // A non-null artifact of the wrong type is dropped without firing the callback, while
            // null always clears. The callback runs before the field changes, and it fires even
            // when the same artifact is assigned again, which removes and re-adds its statistics.
            set
            {
                if (value != null && !IsItemTypeValid(value.type))
                {
                    return;
                }

                _itemChangedDelegate?.Invoke(item, value);

                item = value;
            }
        }

        public void Init(ItemChangedDelegate itemChangedDelegate)
        {
            _itemChangedDelegate = itemChangedDelegate;
        }

        /// <summary>
        /// Checks the same mapping as Equipment.GetSlotTypes, from the slot's side; an unknown slot
        /// type throws.
        /// </summary>
        public bool IsItemTypeValid(ArtifactType artifactType)
        {
            switch (equipmentSlotType)
            {
                case EquipmentSlotType.Weapon:
                    return artifactType == ArtifactType.Weapon;
                case EquipmentSlotType.Offhand:
                    return artifactType == ArtifactType.Offhand;
                case EquipmentSlotType.LeftRing:
                    return artifactType == ArtifactType.Equipment;
                case EquipmentSlotType.RightRing:
                    return artifactType == ArtifactType.Equipment;
                case EquipmentSlotType.Necklaces:
                    return artifactType == ArtifactType.Necklaces;
                case EquipmentSlotType.Helmet:
                    return artifactType == ArtifactType.Helmet;
                case EquipmentSlotType.Armor:
                    return artifactType == ArtifactType.Armor;
                case EquipmentSlotType.Belt:
                    return artifactType == ArtifactType.Belt;
                case EquipmentSlotType.Boots:
                    return artifactType == ArtifactType.Special;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
