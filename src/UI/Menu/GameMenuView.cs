/*
 * Game menu view. On opening, it shows or hides a set of objects depending on whether the game is
 * on the world map. It also saves settings on request and applies retro mode by turning the
 * PixelStylizerCamera component on or off on the world and battle cameras. Start copies the stored
 * retro setting into the toggle and applies it to the cameras once.
 */
using System.Collections.Generic;
using System.Linq;
using DradariaSettings;
using Game;
using Game.Battle;
using Game.World.GameManagers;
using UI.Save;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

namespace UI.Menu
{
    public class GameMenuView : BaseView<GameMenuView>
    {
        /// <summary>
        /// Objects hidden while the game is not on the world map
        /// </summary>
        public List<GameObject> viewsToDisableOnBattle;

        public Toggle retroToggle;
        public override void Open()
        {
            if (viewsToDisableOnBattle != null && viewsToDisableOnBattle.Any())
            {
                // Objects are hidden only when a GameManager exists and its state is not World.
                // With no GameManager they are shown, as on the world map.
                if (MonoBehaviourSingleton<GameManager>.Instance != null && MonoBehaviourSingleton<GameManager>.Instance.currentGameState != GameState.World)
                {
                    foreach (GameObject item in viewsToDisableOnBattle)
                    {
                        item.SetActive(false);
                    }
                }
                else
                {
                    foreach (GameObject item in viewsToDisableOnBattle)
                    {
                        item.SetActive(true);
                    }
                }

            }

            base.Open();
        }

        public void SaveSettings()
        {
            SettingsManager.Save();
        }

        protected void Start()
        {
            // The toggle is optional. The setting is applied to the cameras even when no toggle is
            // assigned.
            if (retroToggle != null)
            {
                this.retroToggle.isOn = SettingsManager.Settings.retroMode;
            }
            SetRetroMode(SettingsManager.Settings.retroMode);
        }

        /// <summary>
        /// The flag is written to the settings first, so it is kept even when neither camera is
        /// present. A missing manager, camera or component is simply skipped.
        /// </summary>
        public void SetRetroMode(bool active)
        {
            SettingsManager.Settings.retroMode = active;
            if (MonoBehaviourSingleton<WorldManager>.Instance != null && MonoBehaviourSingleton<WorldManager>.Instance.WorldCamera != null)
            {
               var worldCam = MonoBehaviourSingleton<WorldManager>.Instance.WorldCamera.GetComponent<PixelStylizerCamera>();
                if (worldCam != null)
                {
                    worldCam.enabled = active;
                }
            }

            if (MonoBehaviourSingleton<BattleManager>.Instance != null && MonoBehaviourSingleton<BattleManager>.Instance.BattleCamera != null)
            {
                var battlecam = MonoBehaviourSingleton<BattleManager>.Instance.BattleCamera.GetComponent<PixelStylizerCamera>();
                if (battlecam != null)
                {
                    battlecam.enabled = active;
                }
            }
        }
    }
}
