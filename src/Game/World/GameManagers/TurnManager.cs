/*
 * Keeps the turn order and an in-game calendar for the players held by GameManager. EndTurn ends
 * the current player's turn and advances currentPlayerIndex. When the index wraps past the last
 * player, it counts one turn and one day. Days roll into weeks, weeks into months and months into
 * years through a chain of private methods, each raising its event. OnPlayerChanged fires before
 * the new player's StartTurn, so listeners learn of the new player first.
 */
using System.Linq;
using UnityEngine;
using Game.World.Players;

namespace Game.World.GameManagers
{
    public class TurnManager : MonoBehaviourSingleton<TurnManager>
    {
        public int currentPlayerIndex;
        public int turn = 1;
        public int day = 1;
        public int week = 1;
        public int month = 1;
        public int year = 1;
        
        #region Callback
        public delegate void OnDayEndDelegate();
        public event OnDayEndDelegate OnDayEnd;
        public delegate void OnWeekEndDelegate();
        public event OnWeekEndDelegate OnWeekEnd;
        public delegate void OnMonthEndDelegate();
        public event OnMonthEndDelegate OnMonthEnd;
        public delegate void OnYearEndDelegate();
        public event OnYearEndDelegate OnYearEnd;
        #endregion

        #region ForceUpdateData
        public delegate void ForceUpdateDelegate();
        public event ForceUpdateDelegate ForceUpdate;

        /// <summary>
        /// Fires ForceUpdate only; the date fields are left unchanged.
        /// </summary>
        public void UpdateDate()
        {
            ForceUpdate?.Invoke();
        }
        #endregion

        //Callback en charge de dire par exemple je met le joueur 1 dans l'UI du jeu
        public delegate void OnPlayerChangedDelegate(Player player);
        public event OnPlayerChangedDelegate OnPlayerChanged;

        /// <summary>
        /// Jumps to the given index without ending the previous player's turn.
        /// </summary>
        public void SetPlayer(int index)
        {
            currentPlayerIndex = index;
            Player cPlayer = GetCurrentPlayer();
            OnPlayerChanged?.Invoke(cPlayer);
            cPlayer.StartTurn();
        }

        /// <summary>
        /// In single-player the index is ignored, and the first non-null human player that is not
        /// disabled is returned, or null. Otherwise the entry at currentPlayerIndex is returned as
        /// is.
        /// </summary>
        public Player GetCurrentPlayer()
        {
            if (GameManager.Instance.singlePlayer) // si jeu en solo on recupere de le 1er de la liste qui n'est pas ia 
            {
                return GameManager.Instance.players.FirstOrDefault(x => x != null && !x.playerData.isAi && !x.playerData.disabled);
            }
            else // si le jeux est en multijoueur on retourne le joueur dont c'est le tour
                return GameManager.Instance.players[currentPlayerIndex];
        }

        /// <summary>
        /// Used when the current player is AI, neutral or null. It returns the nearest human
        /// non-neutral player before the index, else the first such player after it, else null.
        /// Example: isAi flags [false, true, true] with index 2 return the player at 0.
        /// </summary>
        public Player GetCurrentPlayerNonAi()
        {
            Player p = GetCurrentPlayer();
            if (p != null)
            {
                if(!p.playerData.isAi && !p.playerData.isNeutral)
                    return p;
            }
            Player previousP = null;
            for(int i = 0; i < currentPlayerIndex; i ++)
            {
                if(GameManager.Instance.players[i] != null)
                {
                    if (!GameManager.Instance.players[i].playerData.isAi && !GameManager.Instance.players[i].playerData.isNeutral)
                        previousP = GameManager.Instance.players[i];
                }
            }
            if(previousP == null)
            {
                for (int i = currentPlayerIndex+1; i < GameManager.Instance.players.Count; i++)
                {
                    if (GameManager.Instance.players[i] != null)
                    {
                        if (!GameManager.Instance.players[i].playerData.isAi && !GameManager.Instance.players[i].playerData.isNeutral)
                        {
                            previousP = GameManager.Instance.players[i];
                            break;
                        }
                    }
                }
            }

            return previousP;
        }

        public void PlayerLost(int index)
        {
            // Shifting down when an earlier index is lost keeps the index on the same player if
            // that entry is then removed from the list.
            if (index < currentPlayerIndex)
                currentPlayerIndex--;
        }

        #region TIME
        public void EndTurn()
        {
            Player cPlayer = GetCurrentPlayer();
            if (cPlayer != null)
                cPlayer.EndTurn();

            currentPlayerIndex++;
            // A wrap means every player has ended one turn, which completes a round.
            if(currentPlayerIndex >= GameManager.Instance.players.Count)
            {
                currentPlayerIndex = 0;
                turn++;
                DayEnd();
                
            }
            Player _cPlayer = GetCurrentPlayer();
            OnPlayerChanged?.Invoke(_cPlayer); // permet d'éxecuté les functions liée a OnPlayerChanged

            _cPlayer.StartTurn();
        }

        private void DayEnd()
        {
            day++;
            OnDayEnd?.Invoke();

            // OnDayEnd fires before the reset, so listeners see day 8 on the last day of a week.
            // With 7 days, 4 weeks and 12 months, a month is 28 rounds and a year is 336.
            if (day > 7)
            {
                day = 1;
                WeekEnd();
            }
        }

        private void WeekEnd()
        {
            week++;
            OnWeekEnd?.Invoke();

            if (week > 4)
            {
                week = 1;
                MonthEnd();
            }
        }

        private void MonthEnd()
        {
            month++;
            OnMonthEnd?.Invoke();

            if (month > 12)
            {
                month = 1;
                YearEnd();
            }
        }

        private void YearEnd()
        {
            year++;
            OnYearEnd?.Invoke();
        }
        #endregion

    }
}
