/*
 * Holds the saved state of one map artifact: the shared world-object fields plus the artifact's
 * id. Spawn instantiates the prefab whose artifact id matches, under the save manager's artifact
 * parent, then Load restores the world-object state and looks the artifact data up again by the
 * stored id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using UnityEngine;
using Utils;
using Object = UnityEngine.Object;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class ArtifactOnMapSaveItemData : BaseWorldObjectSaveItemData
    {
        public int artifactId;
        public void Save(SaveItem saveItem, Artifact item)
        {
            Save(saveItem, item.BaseWorldObject);
            artifactId = item.artifactData.id;
        }
        
        public void Load(Artifact item, Dictionary<Guid, Unit> units)
        {
            Load(item.BaseWorldObject, units);
            // When no entry has this id, FirstOrDefault yields its default value.
            item.artifactData = MonoBehaviourSingleton<GameObjectManager>.Instance.artifactData.FirstOrDefault(x => x.id == artifactId);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            var artifact = Object.Instantiate(MonoBehaviourSingleton<GameObjectManager>.Instance.artifactPrefabs.FirstOrDefault(x => x.artifactData.id == artifactId),
                MonoBehaviourSingleton<SaveManager>.Instance.artifactParentTransform);
            
            Load(artifact, units);

            return artifact.gameObject;
        }

    }
}
