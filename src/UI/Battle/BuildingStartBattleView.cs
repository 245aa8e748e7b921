/*
 * Shows a translated prompt before a fight at a building and stores the attacker, the defender and
 * three callbacks. From the prompt the player can start a full battle, cancel, or run a quick
 * battle whose result comes back through EndBattle. Open must run before any button handler, since
 * the handlers only invoke what Open stored.
 */
using System;
using Game;
using Game.World.Players.Units;
using TMPro;
using UI.Menu;
using UI.World.QuickBattle;
using UnityEngine;
using Utils.Extensions;

namespace UI.Battle
{
    public class BuildingStartBattleView : BaseView<BuildingStartBattleView>
    {
        [SerializeField] private TextMeshProUGUI text;

        private Action _startBattle;
        private Action _cancel;
        private Unit _attacker;
        private Unit _defender;
        private OnBattleEndDelegate _battleEnd;
        
        public void Open(string message, Unit attacker, Unit defender, Action startBattle, OnBattleEndDelegate battleEnd, Action cancel)
        {
            _attacker = attacker;
            _defender = defender;
            _battleEnd = battleEnd;
            _startBattle = startBattle;
            _cancel = cancel;
            
            text.text = message.Translate();
            
            Open();
        }

        public void StartBattle()
        {

            // The view is deactivated directly rather than through Close, and this happens before
            // the start callback runs.
            gameObject.SetActive(false);
            _startBattle?.Invoke();
        }

        public void Cancel()
        {
            Close();
            _cancel?.Invoke();
        }

        public void EndBattle(bool attackerWon)
        {
            Close();
            _battleEnd?.Invoke(attackerWon);
        }

        /// <summary>
        /// Time of the last quick-battle request; the starting value of -1 lets the first click
        /// through.
        /// </summary>
        private float _lastStartBattle = -1f;

        public void QuickBattle()
        {
            // Ignores the click while the quick battle view is already open or within half a
            // second of the previous request; a request at 10.0 s blocks further clicks until
            // Time.time passes 10.5 s.
            if (QuickBattleView.Instance.gameObject.activeSelf || _lastStartBattle + 0.5f >= Time.time) return;
            _lastStartBattle = Time.time;

            // EndBattle is passed as the result callback, so the quick battle's outcome closes
            // this view and forwards whether the attacker won.
            QuickBattleView.Instance.Init(_attacker, _defender, EndBattle);
        }
    }
}
