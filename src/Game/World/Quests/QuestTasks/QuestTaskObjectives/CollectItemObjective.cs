/*
 * Completes or fails a task when the target pickup item is taken, depending on which player picked
 * it up.
 */
using Game.World.Items;
using UnityEngine;

namespace Game.World.Quests.QuestTasks.QuestTaskObjectives
{
    public class CollectItemObjective : QuestTaskObjective
    {
        private PickUpItem _pickUpItem;

        private bool pickedUp;

        private void Start()
        {
            // A target Init bound before Start (a loaded quest) is not bound twice.
            if (_pickUpItem != null) return;
            _pickUpItem = target.GetComponent<PickUpItem>();
            if (_pickUpItem != null)
            {
                _pickUpItem.OnPickUpItem.AddListener(OnPickUpItem);
            }
        }

        /// <summary>
        /// Complete runs on every pickup, so the first pickup decides the task: if the picking
        /// unit's owner is the quest owner it completes; otherwise pickedUp stays false and the
        /// task fails, which fails the quest.
        /// </summary>
        private void OnPickUpItem(PickUpItem item, Players.Units.Unit unit)
        {
            if (QuestTask == null)
            {
                return;
            }

            if (unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID() ==
               QuestTask.quest.questContainer.owner.gameObject.GetInstanceID())
            {
                pickedUp = true;
            }

            Complete();
        }

        /// <summary>
        /// Swaps the pickup listener from the old item to the new target before the base records
        /// the task and target.
        /// </summary>
        public override void Init(QuestTask questTask, UnityEngine.GameObject setTarget)
        {
            if (_pickUpItem != null)
            {
                _pickUpItem.OnPickUpItem.RemoveListener(OnPickUpItem);
            }

            _pickUpItem = setTarget.GetComponent<PickUpItem>();
            if (_pickUpItem != null)
            {
                _pickUpItem.OnPickUpItem.AddListener(OnPickUpItem);
            }

            base.Init(questTask, setTarget);
        }

        public override QuestTaskObjectiveType QuestTaskObjectiveType => QuestTaskObjectiveType.CollectItem;
        /// <summary>
        /// Passes the pickup flag through, so a call before any pickup counts as a failure.
        /// </summary>
        public override void Complete()
        {
            Complete(pickedUp);
        }
    }
}
