/*
 * Holds the state of one attack from a source to a target BattleUnit: the attack used, its count,
 * its result, extra creature targets, and flags for attacks back and counter-attacks. Two
 * Statistics changes are kept, one for each side, and Clear removes them from the matching unit's
 * statistics. Damage and deaths from AttackResult are written to the battle log held by
 * BattleManager.Instance.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits.Attacks;
using Game.Battle.BattleUnits.Calculations;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;

namespace Game.Battle.BattleUnits.BattleUnitEvents
{
    public class AttackEvent
    {
        private float _endTime;

        public BattleUnitEventType BattleUnitEventType { get; set; }
        
        public BattleUnit Source { get; set; }
        public BattleUnit Target { get; set; }

        public BaseAttack Attack { get; set; }
        public int AttacksCount { get; set; }
        public bool AttackEnded { get; set; }

        public AttackResult AttackResult { get; set; }

        /// <summary>
        /// Requires Source and Target to be set; each side's change is removed from that unit's own
        /// statistics.
        /// </summary>
        public void Clear()
        {
            Source.statistics.Remove(SourceStatisticsChange);
            Target.statistics.Remove(TargetStatisticsChange);
        }
        
        public float EndTime
        {
            get => _endTime;
            // EndTime only grows: setting 2 and then 1.5 leaves 2, so several steps can each push
            // the end later without shortening it.
            set
            {
                if (value > _endTime)
                {
                    _endTime = value;
                }
            }
        }

        public void LogDamage()
        {
            // AttackResult must be set before either log call, since both read from it.
            BattleManager.Instance.BattleLog.LogDamage(Source, Target, AttackResult.Damage);
        }

        public void LogDeaths()
        {
            BattleManager.Instance.BattleLog.LogDeaths(Source, Target, AttackResult.UnitsDied);
        }

        public bool MessageShown { get; set; }

        public List<Creature> ExtraTargets { get; set; }

        public Statistics SourceStatisticsChange { get; set; } = new Statistics();
        public Statistics TargetStatisticsChange { get; set; } = new Statistics();

        public bool IsAttackBack { get; set; }
        public bool IsCounterAttack { get; set; }
    }
}
