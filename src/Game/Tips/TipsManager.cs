/*
 * Shows tips through the TipView singleton in two ways: a chain of start tips and tips triggered
 * by event name. Start resets the index and shows the first start tip, passing ShowNextStartTip as
 * the callback so each invocation advances to the next one. Event tips are skipped when the
 * showTips setting is off or their id is already in the shown set; showOnce tips are recorded
 * before they are displayed. Every FixedUpdate, while the current player is human, it raises
 * "AllUnitsLost" and "AllCastlesLost" when those conditions hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradariaSettings;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;
namespace Game.Tips
{
    public class TipsManager : MonoBehaviourSingleton<TipsManager>
    {
        public List<TipData> tipData;
        public List<TipData> startTipData;
        // Hashset with tips that have been already showed.
        private HashSet<int> _showedTips;
        private int _currentIndex;
        /// <summary>
        /// Created on first access, so callers never see null even though the field is not
        /// initialised.
        /// </summary>
        public HashSet<int> ShowedTips => _showedTips ??= new HashSet<int>();
        /// <summary>
        /// Show start tips from here
        /// </summary>
        private void Start()
        {
            _currentIndex = 0;
            ShowNextStartTip();
        }

        public void ShowNextStartTip()
        {
            if (startTipData == null || !startTipData.Any())
                return;
            
            if (_currentIndex >= startTipData.Count)
            {
                // No more tips to show
                return;
            }
            
            TipView.Instance.Show(startTipData[_currentIndex], ShowNextStartTip);
            // Once the index reaches the list's count, further calls do nothing, which ends the
            // chain.
            _currentIndex++;
        }

        /// <summary>
        /// Triggers event with given name
        /// </summary>
        /// <param name="eventName"></param>
        public void RiseEvent(string eventName)
        {
            if (SettingsManager.Settings.showTips == false)
                return;
            
            // Matching ignores case under the current culture, and only the first tip with that
            // event name is ever used.
            var data = tipData.FirstOrDefault(x => string.Equals(x.eventName, eventName, StringComparison.CurrentCultureIgnoreCase));
            if (data != null)
            {
                if (ShowedTips.Contains(data.id))
                    return;
                
                // Tips without showOnce are never recorded, so an event raised from FixedUpdate
                // shows such a tip again on every step while its condition holds.
                if (data.showOnce)
                    ShowedTips.Add(data.id);
                
                TipView.Instance.Show(data, null);
            }
        }

        /// <summary>
        /// Records the id regardless of the tip's showOnce flag, which suppresses it for later
        /// RiseEvent calls.
        /// </summary>
        public void DontShowAgain(TipData tip)
        {
            ShowedTips.Add(tip.id);
        }

        public void FixedUpdate()
        {
            Player currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (currentPlayer == null || currentPlayer.playerData.isAi == true)
                return;
                
            CheckHero();
            CheckCastle();
        }

        private void CheckHero()
        {
            Player currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (currentPlayer == null || currentPlayer.playerData.isAi == true)
                return;
            
            if (currentPlayer.HasUnits == false)
                RiseEvent("AllUnitsLost");
        }

        public void CheckCastle()
        {
            // The player checks are repeated here because CheckCastle is public and can be called
            // outside FixedUpdate.
            Player currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (currentPlayer == null || currentPlayer.playerData.isAi == true)
                return;
           
            // Castles count as lost when the list is empty or when every entry in it is null.
            if (!currentPlayer.castles.Any() || currentPlayer.castles.All(x => x == null))
                RiseEvent("AllCastlesLost");
        }
    }

    [Serializable]
    public class TipData
    {
        public int id;
        public string title;
        public string message;
        public string eventName;
        public bool showOnce;
    }
}
