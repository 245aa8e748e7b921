/*
 * Tracks which campaign levels are completed and decides whether a level is unlocked, storing
 * progress as JSON in Unity's persistent data folder. The single instance survives scene loads and
 * reads saved progress during Awake. It writes the file again each time CompleteLevel marks a
 * listed level done. Levels are matched by LevelData.id rather than by reference, and
 * CampaignSaveData converts between the level list and the stored list of completed ids.
 */
using System.Collections.Generic;
using System.Linq;
using GameSelection;
using Newtonsoft.Json;
using UnityEngine;

namespace GameSelection
{
    public class Campaign : MonoBehaviourSingleton<Campaign>
    {
        /// <summary>
        /// Inspector-configured campaign entries; saved progress only sets their completed flags
        /// and never adds or removes entries.
        /// </summary>
        public List<CampaignLevel> levels;

        private string GetSavePath()
        {
            return System.IO.Path.Combine(Application.persistentDataPath, "campaignLevels.json");
        }

        protected override void Awake()
        {
            DontDestroyOnLoad(gameObject);

            base.Awake();

            Load();
        }

        public void CompleteLevel(LevelData levelData)
        {
            var levelWithData = levels.FirstOrDefault(x => x.levelData.id == levelData.id);
            // An id not in the list is ignored and nothing is saved.
            if (levelWithData != null)
            {
                levelWithData.completed = true;
                Save();
            }
        }

        private void Save()
        {
            var saveData = new CampaignSaveData();

            saveData.Save(levels);

            var json = JsonConvert.SerializeObject(saveData, Formatting.Indented);

            System.IO.File.WriteAllText(GetSavePath(), json);
            Debug.Log("Saved " + GetSavePath());
        }

        private void Load()
        {
            // Load only sets flags to true, so entries absent from the file keep whatever
            // completed value they were configured with.
            if (System.IO.File.Exists(GetSavePath()))
            {
                var json = System.IO.File.ReadAllText(GetSavePath());
                var saveData = JsonConvert.DeserializeObject<CampaignSaveData>(json);
                // A JSON body of null deserializes to null, which the null-conditional call skips.
                saveData?.Load(levels);
            }
        }

        public bool IsUnlocked(LevelData levelData)
        {
            if (levelData == null)
            {
                return false;
            }

            var levelWithData = levels.FirstOrDefault(x => x.levelData.id == levelData.id);

            // A level not listed in the campaign has no prerequisites here and counts as unlocked.
            if (levelWithData == null)
            {
                return true;
            }

            // Every prerequisite must be a listed entry that is completed; e.g. prerequisites [1,
            // 2] with only 1 completed gives false, and an empty list gives true.
            foreach (var requiredLevel in levelWithData.unlockedByLevelData)
            {
                var completedLevel = levels.FirstOrDefault(x => x.levelData.id == requiredLevel.id);

                if (completedLevel == null || !completedLevel.completed)
                {
                    return false;
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class CampaignLevel
    {
        public LevelData levelData;
        public List<LevelData> unlockedByLevelData;
        public bool completed;
    }
}
