/*
 * Serializable snapshot of campaign progress that holds only the ids of completed levels; Save
 * collects them from the level list and Load marks matching entries completed.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameSelection
{
    [System.Serializable]
    public class CampaignSaveData
    {
        public List<int> completedLevels;

        public void Save(List<CampaignLevel> levels)
        {
            // E.g. entries 1, 2, 3 with 1 and 3 completed store [1, 3].
            completedLevels = levels.Where(x => x.completed)
                .Select(x => x.levelData.id)
                .ToList();
        }

        public void Load(List<CampaignLevel> levels)
        {
            // Ids with no matching entry are dropped; flags are only set, never cleared.
            var completed = completedLevels
                .Select(completedLevel => levels.FirstOrDefault(x => x.levelData.id == completedLevel))
                .Where(level => level != null);

            foreach (var level in completed)
            {
                level.completed = true;
            }
        }
    }
}
