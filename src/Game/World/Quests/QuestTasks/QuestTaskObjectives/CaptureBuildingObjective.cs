/*
 * Completes a task when a target building passes to the player who owns the quest, by listening to
 * the owner-changed event of the building's world object.
 */
using Game.World.Buildings;

namespace Game.World.Quests.QuestTasks.QuestTaskObjectives
{
    public class CaptureBuildingObjective : QuestTaskObjective
    {
        private Building _building;

        /// <summary>
        /// Binds the target assigned in the Inspector. Init replaces this binding with a new
        /// target; a target Init bound before Start (a loaded quest) is not bound twice.
        /// </summary>
        private void Start()
        {
            if (_building != null) return;
            _building = target.GetComponent<Building>();

            if(_building != null)
            {
                _building.BaseWorldObject.ownerChanged.AddListener(OwnerChanged);
            }
        }

        /// <summary>
        /// The listener on the previous building is removed first, so a retargeted objective reacts
        /// only to its new building.
        /// </summary>
        public override void Init(QuestTask questTask, UnityEngine.GameObject setTarget)
        {
            if(_building != null)
            {
                _building.BaseWorldObject.ownerChanged.RemoveListener(OwnerChanged);
            }

            _building = setTarget.GetComponent<Building>();

            if (_building != null)
            {
                _building.BaseWorldObject.ownerChanged.AddListener(OwnerChanged);
            }

            base.Init(questTask, setTarget);
        }

        /// <summary>
        /// Ignored until the objective has a task and the quest has an owner; a capture by any
        /// other player does nothing, so the task never fails here.
        /// </summary>
        private void OwnerChanged(Players.Player oldOwner, Players.Player newOwner)
        {
            if (newOwner == null || QuestTask == null || Owner == null)
            {
                return;
            }

            if (newOwner.gameObject.GetInstanceID() == Owner.gameObject.GetInstanceID())
            {
                Complete();
            }
        }

        public override QuestTaskObjectiveType QuestTaskObjectiveType => QuestTaskObjectiveType.CaptureBuilding;
        /// <summary>
        /// Always counts as success, because it is called only after a capture by the quest owner.
        /// </summary>
        public override void Complete()
        {
            Complete(true);
        }
    }
}
