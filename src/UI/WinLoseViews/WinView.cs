/*
 * Victory screen. Open tints and names the winning player, activates the view, and marks the
 * current level complete when both a Campaign and a GameManager exist. Close loads the configured
 * scene and hides the view.
 */
using Game;
using Game.World.Players;
using GameSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.WinLoseViews
{
    public class WinView : MonoBehaviourSingleton<WinView>
    {
        [SerializeField] private Image playerImage;
        [SerializeField] private TextMeshProUGUI playerName;
        [SerializeField] private string sceneToLoadOnClose;

        public void Open(PlayerData playerData)
        {
            // An already open view returns early, so a second Open neither relabels it nor
            // completes the level again.
            if (gameObject.activeSelf)
            {
                return;
            }

            playerImage.color = playerData.tintColor;
            playerName.text = playerData.name.Translate();
            gameObject.SetActive(true);

            if (Campaign.Instance != null && GameManager.Instance != null)
            {
                Campaign.Instance.CompleteLevel(GameManager.Instance.levelData);
            }
        }

        public void Close()
        {
            GameManager.Instance.LoadScene(sceneToLoadOnClose);
            gameObject.SetActive(false);
        }
    }
}
