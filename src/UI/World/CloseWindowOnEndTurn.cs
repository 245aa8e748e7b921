/*
 * Invokes the close event on every player change reported by the turn manager; the player argument
 * is ignored. The subscription happens in Start, so TurnManager.Instance must exist by then.
 */
using Game.World.GameManagers;
using UnityEngine;
using UnityEngine.Events;

namespace UI.World {
    public class CloseWindowOnEndTurn : MonoBehaviour {
        public UnityEvent close;

        private void Start() {
            TurnManager.Instance.OnPlayerChanged += OnPlayerChanged;
        }

        private void OnPlayerChanged(Game.World.Players.Player player) {
            close?.Invoke();
        }
    }
}
