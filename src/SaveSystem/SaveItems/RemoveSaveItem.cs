/*
 * Save item whose data holds only the base id, position and active flag, with the id copied from
 * the RemoveSaveItem again after the base save.
 */
using System;

namespace SaveSystem.SaveItems
{
    public class RemoveSaveItem : SaveItem
    {
        public override SaveItemData Save()
        {
            var saveItemData = new RemoveSaveItemData();
            saveItemData.Save(this);
            
            return saveItemData;
        }
    }

    [Serializable]
    public class RemoveSaveItemData : SaveItemData
    {
        public void Save(SaveItem saveItem)
        {
            Save(saveItem, saveItem.gameObject);
            
            RemoveSaveItem removeSaveItem = saveItem as RemoveSaveItem;
            this.id = removeSaveItem.id;
        }
    }
}
