/*
 * Shows a popout with a human player's colour and name when their turn begins, but only in games
 * with at least two human, non-neutral players. The popout starts hidden, then listens for player
 * changes. Close hides it again.
 */
using System.Linq;
using Game;
using Game.World.GameManagers;
using Game.World.Players;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

namespace UI.World {
    public class CurrentPopoutPlayerView : MonoBehaviourSingleton<CurrentPopoutPlayerView> {
        [SerializeField] private Image image;
        [SerializeField] private TextMeshProUGUI playerName;

        protected override void Awake() {
            Close();
            TurnManager.Instance.OnPlayerChanged += OnPlayerChanged;
            OnPlayerChanged(TurnManager.Instance.GetCurrentPlayer());
        }

        private void OnPlayerChanged(Player player) {
            // For example, one human plus any number of AIs gives a count of 1, so the popout
            // never appears. Null, AI and neutral players are left out of the count.
            if (GameManager.Instance.players.Count(x => x != null && !x.playerData.isAi && !x.playerData.isNeutral) <= 1) return;
            if (player != null && !player.playerData.isAi && !player.playerData.isNeutral) {
                if (image != null) {
                    image.color = player.playerData.tintColor;
                }

                if (playerName != null) {
                    // Unlike CurrentPlayerView, this shows the raw name without translation.
                    playerName.text = player.playerData.name;
                }

                gameObject.SetActive(true);
            }
        }

        public void Close() {
            gameObject.SetActive(false);
        }
    }
}
