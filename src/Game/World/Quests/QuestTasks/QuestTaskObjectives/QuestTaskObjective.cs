/*
 * Base for quest task objectives: each subclass watches its target GameObject and reports its
 * result through Complete, which sets the task's status. Owner reads the quest owner through the
 * task's quest and its container.
 */
using Game.World.Players;
using UnityEngine;

namespace Game.World.Quests.QuestTasks.QuestTaskObjectives
{
    public abstract class QuestTaskObjective : MonoBehaviour
    {
        [System.NonSerialized]
        public QuestTask QuestTask;
        public GameObject target;

        /// <summary>
        /// Lets code identify the objective kind without type checks.
        /// </summary>
        public abstract QuestTaskObjectiveType QuestTaskObjectiveType { get; }
        public abstract void Complete();

        protected Player Owner => QuestTask.quest.questContainer.owner;

        /// <summary>
        /// Maps success to Completed and anything else to Failed; the task's status setter then
        /// updates the quest.
        /// </summary>
        protected void Complete(bool success)
        {
            QuestTask.QuestTaskStatus = success ? QuestTaskStatus.Completed : QuestTaskStatus.Failed;
        }

        /// <summary>
        /// Not virtual, so subclasses do not rebind here; the target stays as set in the Inspector.
        /// </summary>
        public void Init(QuestTask questTask)
        {
            QuestTask = questTask;
        }

        public virtual void Init(QuestTask questTask, GameObject setTarget)
        {
            QuestTask = questTask;
            target = setTarget;
        }
    }
}
