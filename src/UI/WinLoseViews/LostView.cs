/*
 * Shows the defeat screen for a player: the image is tinted with the player's colour, the name is
 * translated, and either the whole-game-lost panel or the single-player-lost panel is activated.
 * Open records which panel it chose so that Close hides the same one. After a last-player defeat,
 * Close also loads the configured scene through GameManager.
 */
using Game;
using Game.World.Players;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.WinLoseViews
{
    public class LostView : MonoBehaviourSingleton<LostView>
    {
        [SerializeField] private Image playerImage;
        [SerializeField] private TextMeshProUGUI playerName;
        public GameObject playerLost;

        public GameObject gameLost;
        /// <summary>
        /// Written by Open and read by Close, so Close relies on Open having run first.
        /// </summary>
        private bool _lastPlayer;
        [SerializeField] private string sceneToLoadAfterAllPlayersLost;

        public void Open(PlayerData playerData, bool lastPlayer)
        {
            playerImage.color = playerData.tintColor;
            playerName.text = playerData.name.Translate();
            _lastPlayer = lastPlayer;

            gameObject.SetActive(true);
            if (lastPlayer)
            {
                gameLost.SetActive(true);
            }
            else
            {
                playerLost.SetActive(true);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);

            if (_lastPlayer)
            {
                gameLost.SetActive(false);
                GameManager.Instance.LoadScene(sceneToLoadAfterAllPlayersLost);
            }
            else
            {
                playerLost.SetActive(false);
            }
        }
    }
}
