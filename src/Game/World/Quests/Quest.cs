/*
 * A quest holds tasks, rewards and a status. QuestContainer calls Init, which marks the quest New,
 * subscribes to TurnManager's day end, links each task back to the quest and starts it.
 * CheckIfCompleted moves the quest to ReturnToQuestGiver or Completed once every task is done.
 * Assigning Completed through the QuestStatus setter either wins the game or grants the rewards to
 * the container owner's active unit. Each day end increments duration and fails the quest once
 * duration exceeds maxDuration.
 */
using Game.World.GameManagers;
using Game.World.Quests.QuestTasks;
using Game.World.Rewards;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Quests
{
    [System.Serializable]
    public class Quest
    {
        public delegate void QuestStatusChangedDelegate(Quest quest, QuestStatus questStatus);
        public bool winGameOnComplete;
        public int id;
        public bool returnToQuestGiver;
        public string title;
        public string description;
        public Sprite icon;
        public List<ResourceReward> resourceRewards = new List<ResourceReward>();
        public List<ExpReward> expRewards = new List<ExpReward>();
        public List<ArtifactReward> artifactRewards = new List<ArtifactReward>();
        public QuestGiver owner;
        public QuestTaskOrder questTaskOrder;
        public List<QuestTask> questTasks;
        /// <summary>
        /// A new list is built on every read, in the order resource, experience, then artifact
        /// rewards, so all three lists must be non-null.
        /// </summary>
        public List<BaseReward> rewards =>
            resourceRewards
                .Select(x => (BaseReward)x)
                .Concat(expRewards.Select(x => (BaseReward)x))
                .Concat(artifactRewards.Select(x => (BaseReward)x)).ToList();
        public int maxDuration;
        [System.NonSerialized]
        [UnityEngine.HideInInspector]
        public QuestContainer questContainer;

        [SerializeField] private QuestStatus questStatus;
        public int duration;

        /// <summary>
        /// Writes the field directly, so QuestStatusChanged is not raised and Complete does not
        /// run, even when the loaded status is Completed.
        /// </summary>
        public void Load(QuestStatus loadQuestStatus)
        {
            questStatus = loadQuestStatus;
        }

        public event QuestStatusChangedDelegate QuestStatusChanged;

        public QuestStatus QuestStatus
        {
            get => questStatus;
            // Listeners hear about Completed before Complete grants rewards, and each assignment
            // of Completed runs Complete again.
            set
            {
                questStatus = value;
                QuestStatusChanged?.Invoke(this, questStatus);
                Debug.Log(questStatus);

                if (questStatus == QuestStatus.Completed)
                {
                    Complete();
                }
            }
        }

        /// <summary>
        /// Each call adds another OnDayEnd subscription. Each task gets its quest reference before
        /// its Start runs, so Start can reach the quest.
        /// </summary>
        public void Init(QuestContainer questContainer)
        {
            this.questContainer = questContainer;
            questStatus = QuestStatus.New;
            QuestStatusChanged?.Invoke(this, questStatus);

            TurnManager.Instance.OnDayEnd += OnDayEnd;
            foreach (var questTask in questTasks)
            {
                questTask.quest = this;
                questTask.Start();
            }
        }

        /// <summary>
        /// With winGameOnComplete set, no rewards are given. Rewards need questContainer and its
        /// owner, which Init and the container supply.
        /// </summary>
        void Complete()
        {
            if (winGameOnComplete)
            {
                GameManager.Instance.Win();
                return;
            }

            foreach (var reward in rewards)
            {
                reward.AddToUnit(questContainer.owner.ActiveUnit);
            }
        }

        /// <summary>
        /// With maxDuration 3, the fourth day end takes duration to 4 and fails the quest. The
        /// handler unsubscribes only on failure, and the failure bypasses the setter, so Complete
        /// is not run.
        /// </summary>
        void OnDayEnd()
        {
            duration++;

            if (duration > maxDuration && questStatus != QuestStatus.Completed)
            {
                questStatus = QuestStatus.Failed;
                QuestStatusChanged?.Invoke(this, questStatus);

                TurnManager.Instance.OnDayEnd -= OnDayEnd;
            }
        }

        public void CompleteInQuestGiver()
        {
            QuestStatus = QuestStatus.Completed;
        }

        /// <summary>
        /// All is true for an empty task list, so a quest with no tasks completes on the first
        /// check; the current status is not consulted.
        /// </summary>
        public void CheckIfCompleted()
        {
            if (questTasks.All(x => x.QuestTaskStatus == QuestTaskStatus.Completed))
            {
                if (returnToQuestGiver)
                {
                    QuestStatus = QuestStatus.ReturnToQuestGiver;
                }
                else
                {
                    QuestStatus = QuestStatus.Completed;
                }
            }
        }
    }
}
