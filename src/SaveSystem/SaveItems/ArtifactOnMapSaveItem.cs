/*
 * Bridges an Artifact component and the save system: Save fills a fresh ArtifactOnMapSaveItemData
 * from it, and Load applies saved data back, silently ignoring data of any other type.
 */
using System;
using System.Collections.Generic;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class ArtifactOnMapSaveItem : BaseWorldObjectSaveItem
    {
        private Artifact _artifact;
        public Artifact Artifact
        {
            get
            {
                // Fetched on first access and reused on later calls.
                if (_artifact == null) _artifact = GetComponent<Artifact>();
                return _artifact;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            if (saveItemData is ArtifactOnMapSaveItemData data) data.Load(Artifact, units);
        }

        public override SaveItemData Save()
        {
            var data = new ArtifactOnMapSaveItemData();
            data.Save(this, Artifact);
            return data;
        }
    }
}
