/*
 * Shows the details of one level: title, description, icon, difficulty, size and lists of win and
 * lose conditions. SelectLevel rebuilds the whole panel: it removes the previous condition
 * entries, then either blanks the panel for null or fills it and spawns one WinLoseConditionView
 * per condition. Selecting a level also resets its takenColors list, so players set up afterwards
 * start with every color free. The LobbyView overload opens the lobby for whatever level is
 * currently shown, and OnLanguageChanged re-translates the text fields.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Menu
{
    public class SelectedLevelInfoView : MonoBehaviour, ITranslatable
    {
        private GameSelection.LevelData _levelData;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI description;

        [SerializeField] private WinLoseConditionView winLoseConditionViewPrefab;

        [SerializeField] private Transform winConditionViewContainer;
        [SerializeField] private Transform loseConditionViewContainer;

        [SerializeField] private TextMeshProUGUI mapDifficult;
        [SerializeField] private TextMeshProUGUI mapSize;

        public void Init(GameSelection.LevelData levelData)
        {
            SelectLevel(levelData);
        }

        public void SelectLevel(GameSelection.LevelData levelData)
        {
            // Old entries go first so that switching levels does not stack condition lists.
            ClearWinLoseConditions();

            // Null clears the panel and the stored level; mapSize keeps its previous text.
            if (levelData == null)
            {
                title.text = string.Empty;
                description.text = string.Empty;
                icon.sprite = null;
                _levelData = levelData;

                mapDifficult.text = string.Empty;

                return;
            }

            // A fresh list discards colors claimed by any earlier lobby setup of this level.
            levelData.takenColors = new List<GameSelection.ColorInfo>();

            title.text = levelData.title.Translate();
            description.text = levelData.description.Translate();
            mapDifficult.text = levelData.difficultyType.ToString().Translate();
            icon.sprite = levelData.icon;
            _levelData = levelData;

            if (mapSize != null)
                mapSize.text = levelData.mapSize.ToString().Translate();

            // Each container is optional; a missing one simply leaves that list out.
            if (winLoseConditionViewPrefab != null)
            {
                if (winConditionViewContainer != null)
                {
                    foreach (var winLoseInfo in levelData.winConditions)
                    {
                        var instanced = Instantiate(winLoseConditionViewPrefab, winConditionViewContainer);
                        instanced.Init(winLoseInfo);
                    }
                }

                if (loseConditionViewContainer != null)
                {
                    foreach (var winLoseInfo in levelData.loseConditions)
                    {
                        var instanced = Instantiate(winLoseConditionViewPrefab, loseConditionViewContainer);
                        instanced.Init(winLoseInfo);
                    }
                }
            }
        }

        private void ClearWinLoseConditions()
        {
            if (winConditionViewContainer != null)
            {
                foreach (var componentsInChild in winConditionViewContainer.gameObject
                             .GetComponentsInChildren<WinLoseConditionView>())
                {
                    // Unity defers Destroy to the end of the frame, so the old entries still exist
                    // while new ones are added in the same call.
                    Destroy(componentsInChild.gameObject);
                }
            }

            if (loseConditionViewContainer != null)
            {
                foreach (var componentsInChild in loseConditionViewContainer.gameObject
                             .GetComponentsInChildren<WinLoseConditionView>())
                {
                    Destroy(componentsInChild.gameObject);
                }
            }
        }

        /// <summary>
        /// Takes the lobby as a parameter so a UI event can pass it; with no level shown it does
        /// nothing.
        /// </summary>
        public void SelectLevel(LobbyView lobbyView)
        {
            if (_levelData == null)
            {
                return;
            }

            lobbyView.Open(_levelData);
        }

        /// <summary>
        /// Re-translates the text fields only; the icon and condition entries keep what SelectLevel
        /// built.
        /// </summary>
        public void OnLanguageChanged()
        {
            if (_levelData != null)
            {
                if (title != null)
                {
                    title.text = _levelData.title.Translate();
                }

                if (description != null)
                {
                    description.text = _levelData.description.Translate();
                }

                if (mapDifficult != null)
                {
                    mapDifficult.text = _levelData.difficultyType.ToString().Translate();
                }

                if (mapSize != null)
                {
                    mapSize.text = _levelData.mapSize.ToString().Translate();
                }
            }
        }
    }
}
