/*
 * One step of a quest, made of objectives and quest-dependent items; setting its status through
 * the property reports back to the owning quest. A Failed status fails the whole quest, and a
 * Completed status asks the quest to re-check whether it is done. Start activates the task, starts
 * each dependent item and hands the task to each objective.
 */
using System;
using System.Collections.Generic;
using Game.World.Quests.QuestTasks.QuestTaskObjectives;
using UnityEngine;

namespace Game.World.Quests.QuestTasks
{
    [Serializable]
    public class QuestTask
    {
        public int id;

        public Sprite icon;

        public string title;

        public string description;

        /// <summary>
        /// Not serialized, so it must be assigned after loading and before the status is set
        /// through the property.
        /// </summary>
        [NonSerialized]
        public Quest quest;
        
        [SerializeField]
        private QuestTaskStatus questTaskStatus;
        public QuestTaskStatus QuestTaskStatus
        {
            get => questTaskStatus;
            set
            {
                questTaskStatus = value;

                if (questTaskStatus == QuestTaskStatus.Failed)
                {
                    quest.QuestStatus = QuestStatus.Failed;
                    return;
                }

                if (questTaskStatus == QuestTaskStatus.Completed)
                {
                    quest.CheckIfCompleted();
                }
            }
        }

        public List<QuestTaskObjective> questTaskObjectives;
        
        public List<QuestDependentItem> questDependentItems;
        /// <summary>
        /// Writes the backing field directly, so becoming Active does not notify the quest.
        /// </summary>
        public void Start()
        {
            questTaskStatus = QuestTaskStatus.Active;

            foreach (var questDependentItem in questDependentItems)
            {
                questDependentItem.StartQuest();
            }

            foreach (var questTaskObjective in questTaskObjectives)
            {
                // The one-argument Init only records the task; objectives keep the target set in
                // the Inspector and bind it in their own Start.
                questTaskObjective.Init(this);
            }
        }
    }
}
