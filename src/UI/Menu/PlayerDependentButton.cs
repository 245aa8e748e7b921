/*
 * Each physics tick, makes a button clickable only while the turn belongs to a human player,
 * judged from the TurnManager singleton's current player.
 */
using Game;
using Game.World.GameManagers;
using Game.World.Players;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Menu
{
    public class PlayerDependentButton : MonoBehaviour
    {
        public Button targetButton;

        void Start()
        {
        }

        void FixedUpdate()
        {
            // Until both managers exist and a button is assigned, the button's state is left
            // untouched.
            if (MonoBehaviourSingleton<TurnManager>.Instance == null || MonoBehaviourSingleton<GameManager>.Instance == null || targetButton == null)
            {
                return;
            }

            var currentPlayer = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer();
            if (targetButton.interactable)
            {
                // A missing player or player data counts as not human and disables the button.
                if (currentPlayer == null || currentPlayer.playerData == null || currentPlayer.playerData.isAi == true)
                {
                    targetButton.interactable = false;
                }
            }

            if (!targetButton.interactable && currentPlayer != null && currentPlayer.playerData != null && currentPlayer.playerData.isAi == false)
            {
                targetButton.interactable = true;
            }
        }
    }
}
