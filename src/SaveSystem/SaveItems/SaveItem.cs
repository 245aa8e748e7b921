/*
 * Base save component and plain data record shared by every save item. SaveItem holds a Guid that
 * identifies the object across saves. SaveItemData copies that id together with world position and
 * activeSelf, and writes them back on load. Subclasses override Save and Load to add their own
 * fields. Spawn here returns null, so a data type creates its own object only if it overrides
 * Spawn. SaveItemTypePrefab pairs a save item type with a prefab.
 */
using System.Collections.Generic;
using Game.World.Players.Units;
using UnityEngine;
using System;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class SaveItem : MonoBehaviour
    {
        [SerializeField] public Guid id;

        public virtual SaveItemType SaveItemType => SaveItemType.Object;

        public Guid ID => id;

        public virtual SaveItemData Save()
        {
            var saveItemData = new SaveItemData();
            saveItemData.Save(this, gameObject);
            return saveItemData;
        }

        public virtual void Load(SaveItemData saveItemData)
        {
            saveItemData.Load(this.gameObject);
        }

        protected virtual void Awake()
        {
            // The empty Guid means the id was never set. Only then is a fresh one made, so ids set
            // in the inspector or by a subclass stay.
            if (id == new Guid())
            {
                id = Guid.NewGuid();
            }
        }
    }

    [Serializable]
    public class SaveItemData
    {
        public Guid id;
        public Vector3 position;
        public bool active;
        
        public void Save(SaveItem saveItem, GameObject gameObject)
        {
            this.id = saveItem.id;
            
            position = gameObject.transform.position;
            active = gameObject.activeSelf;
        }

        public void Load(GameObject gameObject)
        {
            // The id is written to the first SaveItem found on the GameObject, which may not be
            // the component that called Load.
            var saveItem = gameObject.GetComponent<SaveItem>();
            if (saveItem != null)
            {
                saveItem.id = this.id;
            }

            gameObject.transform.position = position;
            // Position is set before SetActive, so an object restored as inactive still moves to
            // its saved place.
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Returns null here; ResourceOnMapSaveItemData overrides this to create its own object.
        /// </summary>
        public virtual GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            return null;
        }
    }

    [Serializable]
    public class SaveItemTypePrefab
    {
        [SerializeField] public SaveItemType saveItemType;
        [SerializeField] public GameObject prefab;
    }
}
