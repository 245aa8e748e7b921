/*
 * Keeps a tint image and a name label matched to the current player. It subscribes to the turn
 * manager's player-change event, then applies the current player at once so the view is correct
 * before the first change. Either field may be left unassigned.
 */
using Game.World.GameManagers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;
using Utils.Extensions;

namespace UI.World {
    public class CurrentPlayerView : MonoBehaviourSingleton<CurrentPlayerView> {
        [SerializeField] private Image image;
        [SerializeField] private TextMeshProUGUI playerName;

        protected override void Awake() {
            TurnManager.Instance.OnPlayerChanged += OnPlayerChanged;
            OnPlayerChanged(TurnManager.Instance.GetCurrentPlayer());
        }

        private void OnPlayerChanged(Game.World.Players.Player player) {
            if (image != null) {
                image.color = player.playerData.tintColor;
            }

            if (playerName != null) {
                // The name is passed through Translate, which falls back to the raw name when no
                // translation exists.
                playerName.text = player.playerData.name.Translate();
                // For an AI player, a space and the translated PLAYER_AI text are appended after
                // the name.
                if (player.playerData.isAi)
                    playerName.text += " " + "PLAYER_AI".Translate();
            }
        }
    }
}
