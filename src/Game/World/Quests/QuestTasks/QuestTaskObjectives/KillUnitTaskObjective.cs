/*
 * Completes a task when the target unit dies, by subscribing to that unit's OnDeath event.
 */
using Game.World.Players.Units;
using UnityEngine;

namespace Game.World.Quests.QuestTasks.QuestTaskObjectives
{
    public class KillUnitTaskObjective : QuestTaskObjective
    {
        private Unit _unit;

        private void Start()
        {
            // A target Init bound before Start (a loaded quest) is not bound twice.
            if (_unit != null) return;
            _unit = target.GetComponent<Unit>();
            if (_unit != null)
            {
                _unit.OnDeath += UnitOnOnDeath;
            }
        }

        /// <summary>
        /// Unsubscribes from the old unit before subscribing to the new one, so only the current
        /// target can complete the task.
        /// </summary>
        public override void Init(QuestTask questTask, UnityEngine.GameObject setTarget)
        {
            if(_unit != null)
            {
                _unit.OnDeath -= UnitOnOnDeath;
            }

            _unit = setTarget.GetComponent<Unit>();

            if (_unit != null)
            {
                _unit.OnDeath += UnitOnOnDeath;
            }

            base.Init(questTask, setTarget);
        }

        /// <summary>
        /// Any death of the target completes the task, whoever caused it; deaths before a task is
        /// assigned are ignored.
        /// </summary>
        private void UnitOnOnDeath(Unit unit)
        {
            if (QuestTask == null)
            {
                return;
            }

            Complete();
        }

        public override QuestTaskObjectiveType QuestTaskObjectiveType => QuestTaskObjectiveType.KillUnit;
        public override void Complete()
        {
            Complete(true);
        }
    }
}
