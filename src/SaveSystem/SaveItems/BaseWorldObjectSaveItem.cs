/*
 * Saves and restores a world object through BaseWorldObjectSaveItemData, finding its
 * BaseWorldObject lazily on first use. Loading needs a dictionary of units keyed by Guid so the
 * guardedBy link can be rebuilt. For that reason the one-argument Load inherited from SaveItem
 * throws, and callers must use the overload that takes the dictionary.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.World;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Quests;
using Game.World.Quests.QuestTasks;
using Game.World.Quests.QuestTasks.QuestTaskObjectives;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class BaseWorldObjectSaveItem : SaveItem
    {
        private BaseWorldObject _baseWorldObject;
        public BaseWorldObject BaseWorldObject
        {
            get
            {
                if (_baseWorldObject == null)
                {
                    _baseWorldObject = GetComponent<BaseWorldObject>();
                }

                return _baseWorldObject;
            }
        }

        public override void Load(SaveItemData saveItemData)
        {
            throw new Exception("Cant load BaseWorldObject with this method");
        }

        public virtual void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            if (saveItemData is BaseWorldObjectSaveItemData data)
            {
                data.Load(BaseWorldObject, units);
            }
        }

        public override SaveItemData Save()
        {
            var saveItemData = new BaseWorldObjectSaveItemData();
            saveItemData.Save(this, BaseWorldObject);

            return saveItemData;
        }

        protected override void Awake()
        {
            // This runs before base.Awake, so the world object's Id becomes the save id. The base
            // then makes a new Guid only if that Id is the empty Guid.
            id = BaseWorldObject.Id;
            base.Awake();
        }
    }
}
