using Game.World.Players.Units;
using System.Collections.Generic;
using System.Linq;

namespace Game.Battle.Simulator
{
    /// <summary>
    /// Turns simulation units into a battle result, and applies the winner's losses to its army.
    /// </summary>
    public class BattleSimulationResult : BattleResult
    {
        #region Init

        /// <summary>
        /// Heroes and units with a negative slot are left out, so only army slots carry losses;
        /// Died is start count minus remaining count.
        /// </summary>
        public void Init(
            Unit attacker,
            List<BattleSimulationUnit> attackerUnits,
            Unit defender,
            List<BattleSimulationUnit> defenderUnits,
            bool attackerWon)
        {
            var attackerResultUnit = new BattleResultUnit
            {
                Unit = attacker,
                Won = attackerWon,
                BattleUnits = attackerUnits
                    .Where(x => !x.IsHero && x.Slot >= 0)
                    .Select(x => new BattleResultBattleUnit
                    {
                        BattleUnit = x.BattleUnit,
                        Slot = x.Slot,
                        UnitsLost = x.Died
                    })
                    .ToList()
            };
            
            var defenderResultUnit = new BattleResultUnit
            {
                Unit = defender,
                Won = !attackerWon,
                BattleUnits = defenderUnits
                    .Where(x => !x.IsHero && x.Slot >= 0)
                    .Select(x => new BattleResultBattleUnit
                    {
                        BattleUnit = x.BattleUnit,
                        Slot = x.Slot,
                        UnitsLost = x.Died
                    })
                    .ToList()
            };

            Init(attackerResultUnit, defenderResultUnit);
        }

        #endregion

        /// <summary>
        /// Subtracts each slot's losses from the winning army before the base update runs; slots
        /// with no creature or no matching result entry are skipped.
        /// </summary>
        public override void UpdateUnits()
        {
            for (var slotIndex = 0; slotIndex < WonUnit.creatures.Length; slotIndex++)
            {
                if (WonUnit.creatures[slotIndex] == null) continue;
                var battleUnit = Won.BattleUnits.FirstOrDefault(x => x.Slot == slotIndex);
                if (battleUnit == null) continue;
                WonUnit.creatures[slotIndex].count -= battleUnit.UnitsLost;
            }

            base.UpdateUnits();
        }
    }
}
