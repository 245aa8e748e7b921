/*
 * Keeps a text log of battle events. Each log call builds one line from the attacker's player name
 * and the unit names, adds it to an in-memory list and sends the same text to the CombatLogView
 * singleton. Clear empties both the list and the view.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits;
using UI.Battle;
using UnityEngine;

namespace Game.Battle
{
    public class BattleLog
    {
        private List<string> _logs = new List<string>();

        public void Clear()
        {
            // A new list replaces the old one rather than clearing it in place.
            _logs = new List<string>();
            CombatLogView.Instance.Clear();
        }

        public void LogDamage(BattleUnit attacker, BattleUnit target, float damage)
        {
            // Damage is a float in default formatting, so 12.5 prints as 12.5 and 12 as 12.
            string msg = $"Player {attacker.Player.playerData.name}: {attacker.battleUnitData.name} dealt {damage} damage to {target.battleUnitData.name} unit.";
            _logs.Add(msg);
            CombatLogView.Instance.Log(msg);
        }

        public void LogDeaths(BattleUnit attacker, BattleUnit target, int killed)
        {
            string msg = $"Player {attacker.Player.playerData.name}: {attacker.battleUnitData.name} killed {killed} {target.battleUnitData.name} units.";
            _logs.Add(msg);
            CombatLogView.Instance.Log(msg);
        }
    }
}
