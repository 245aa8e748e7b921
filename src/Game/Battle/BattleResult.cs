/*
 * Summarizes a finished battle for both sides and then applies its effects to the world units.
 * Init(Unit, Unit, bool) records each side's creatures with losses as starting count minus current
 * count, and the other Init stores both sides and gives the winner XP based on the loser's losses.
 * UpdateUnits later moves the loser's items to the winner, removes the winner's dead creatures,
 * grants XP and kills the losing unit. Won and Lost derive from Attacker.Won, so Init must run
 * before they are read.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace Game.Battle
{
    public class BattleResult
    {
        public BattleResultUnit Attacker { get; private set; }
        public BattleResultUnit Defender { get; private set; }

        /// <summary>
        /// Both derive only from Attacker.Won; Defender.Won is not consulted.
        /// </summary>
        public BattleResultUnit Lost => Attacker.Won ? Defender : Attacker;
        public BattleResultUnit Won => !Attacker.Won ? Defender : Attacker;

        public Unit LostUnit => Lost.Unit;

        public Unit WonUnit => Won.Unit;

        public bool Ready => Attacker != null && Defender != null;

        public void Init(BattleResultUnit attacker, BattleResultUnit defender)
        {
            Attacker = attacker;
            Defender = defender;
            // Only the winning side gets XP; the loser's XpGained stays 0.
            Won.XpGained = CalcXpGained();
        }

        public void Init(Unit attacker, Unit defender, bool attackerWon)
        {
            var attackerResult = new BattleResultUnit
            {
                Unit = attacker,
                Won = attackerWon,
                BattleUnits = GetBattleResultBattleUnits(attacker)
            };

            var defenderResult = new BattleResultUnit
            {
                Unit = defender,
                Won = !attackerWon,
                BattleUnits = GetBattleResultBattleUnits(defender)
            };

            Init(attackerResult, defenderResult);
        }

        private List<BattleResultBattleUnit> GetBattleResultBattleUnits(Unit unit)
        {
            var battleResultBattleUnits = new List<BattleResultBattleUnit>();

            for (var i = 0; i < unit.creatures.Length; i++)
            {
                var creature = unit.creatures[i];
                if (creature == null)
                {
                    continue;
                }

                battleResultBattleUnits.Add(new BattleResultBattleUnit
                {
                    BattleUnit = creature,
                    UnitsLost = creature.OnStartBattleUnitsCount - creature.count,
                    Slot = i
                });
            }

            return battleResultBattleUnits;
        }

        /// <summary>
        /// Items move first, then the winner's dead creatures are destroyed and their slots
        /// emptied, XP is granted, and the losing unit dies.
        /// </summary>
        public virtual void UpdateUnits()
        {
            UpdateItems();

            for (var i = 0; i < WonUnit.creatures.Length; i++)
            {
                var creature = WonUnit.creatures[i];
                if (creature == null)
                {
                    continue;
                }

                if (!creature.IsAlive)
                {
                    WonUnit.creatures[i] = null;
                    Object.Destroy(creature.gameObject);
                }
            }

            if (WonUnit != null && WonUnit.hero != null)
            {
                WonUnit.hero.AddExperience(Won.XpGained);
            }
            WonUnit.inBattle = false;
            LostUnit.inBattle = false;
            LostUnit.Die();

            if (WonUnit.Player.IsValidForAchievements)
            {
                // Counts one defeated unit per battle, only for players valid for achievements.
                Steamworks.NET.SteamAchievementsManager.Instance.KillUnits(1);
            }
        }

        protected virtual void UpdateItems()
        {
            foreach (var artifactData in LostUnit.GetAllItems())
            {
                WonUnit.inventory.Add(artifactData);
            }

            LostUnit.RemoveAllItems();
        }

        /// <summary>
        /// Sums the Experience statistic times UnitsLost over the loser's creatures, using 0.5 when
        /// the lookup yields null; e.g. 10 lost at 3 XP plus 4 lost with no value gives 30 + 2 =
        /// 32.
        /// </summary>
        protected float CalcXpGained()
        {
            var xpGained = 0f;
            foreach (BattleResultBattleUnit battleUnit in Lost.BattleUnits.Where(x => x != null))
            {
                var xp = battleUnit.BattleUnit.statistics[StatisticsType.Experience]?.value ?? 0.5f;

                xpGained += xp * battleUnit.UnitsLost;
            }
            return xpGained;
        }
    }
}
