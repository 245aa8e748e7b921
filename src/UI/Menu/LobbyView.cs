/*
 * Shows the details of a chosen level and lets the player configure and start it. Open resets the
 * level's taken colours, rebuilds the win and lose condition views and one PlayerDataView per
 * player, and remembers the level before showing the view. SelectDifficulty writes the choice into
 * that same LevelData. StartGame gathers the players' data from the views, checks there are at
 * least two enabled players and at least one enabled human, then hands everything to
 * LoadSceneView.
 */
using System.Collections.Generic;
using System.Linq;
using GameSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Menu {
    public class LobbyView : BaseView<LobbyView> {
        /// <summary>
        /// Null until Open has run. SelectDifficulty and StartGame both rely on it being set.
        /// </summary>
        private LevelData _levelData;

        [SerializeField]
        private TextMeshProUGUI title;
        
        [SerializeField]
        private TextMeshProUGUI description;
        
        [SerializeField]
        private TextMeshProUGUI difficulty;
        
        [SerializeField]
        private TextMeshProUGUI mapSize;
        
        [SerializeField]
        private WinLoseConditionView winLoseConditionViewPrefab;
        
        [SerializeField]
        private Transform winConditionViewContainer;
        
        [SerializeField]
        private Transform loseConditionViewContainer;
        
        [SerializeField]
        private Transform playersListTransform;
        
        [SerializeField]
        private PlayerDataView playerDataViewPrefab;

        private List<PlayerDataView> _playersDataViews;

        public Transform cantStartGame;

        public void Open(LevelData levelData) {
            // Each opening starts with an empty list of taken colours. The player views created
            // below are given this same levelData.
            levelData.takenColors = new List<ColorInfo>();
            
            ClearWinLoseConditions();
            title.text = levelData.title.Translate();
            description.text = levelData.description.Translate();
            difficulty.text = levelData.difficultyType.ToString().Translate();
            mapSize.text = levelData.mapSize.ToString().Translate();

            // A missing prefab or container simply skips that group of condition views.
            if (winLoseConditionViewPrefab != null) {
                if (winConditionViewContainer != null) {
                    foreach (WinLoseInfo info in levelData.winConditions) {
                        var obj = Instantiate(winLoseConditionViewPrefab, winConditionViewContainer);
                        obj.Init(info);
                    }
                }
                
                if (loseConditionViewContainer != null) {
                    foreach (WinLoseInfo info in levelData.loseConditions) {
                        var obj = Instantiate(winLoseConditionViewPrefab, loseConditionViewContainer);
                        obj.Init(info);
                    }
                }
            }
            
            _levelData = levelData;

            // Views from a previous opening are destroyed first. The list itself is created on the
            // first Open.
            if (_playersDataViews != null) {
                foreach (PlayerDataView playerDataView in _playersDataViews) {
                    if (playerDataView != null) {
                        Destroy(playerDataView.gameObject);
                    }
                }
                _playersDataViews.Clear();
            } else {
                _playersDataViews = new List<PlayerDataView>();
            }

            foreach (var playerData in levelData.playerData) {
                var view = Instantiate(playerDataViewPrefab, playersListTransform);
                view.Init(playerData, levelData);
                _playersDataViews.Add(view);
            }

            Open();
        }

        /// <summary>
        /// GetComponentsInChildren is called without includeInactive, so it finds active condition
        /// views only, including any on the container itself.
        /// </summary>
        private void ClearWinLoseConditions() {
            //Clear win lose conditions view
            if (winConditionViewContainer != null) {
                WinLoseConditionView[] winLoseWin = 
                    winConditionViewContainer.gameObject.GetComponentsInChildren<WinLoseConditionView>();
                foreach (WinLoseConditionView conditionView in winLoseWin) {
                    Destroy(conditionView.gameObject);
                }
            }
                
            if (loseConditionViewContainer != null) {
                WinLoseConditionView[] winLoseWin = 
                    loseConditionViewContainer.gameObject.GetComponentsInChildren<WinLoseConditionView>();
                foreach (WinLoseConditionView conditionView in winLoseWin) {
                    Destroy(conditionView.gameObject);
                }
            }
        }

        /// <summary>
        /// The int comes from the UI and is cast straight to DifficultyType. It changes the shared
        /// LevelData object, so StartGame and any other holder of that object see the choice.
        /// </summary>
        public void SelectDifficulty(int difficultyType) {
            DifficultyType selectedType = (DifficultyType) difficultyType;
            _levelData.difficultyType = selectedType;
            
            difficulty.text = selectedType.ToString().Translate();
        }

        public void StartGame() {
            // Destroyed views compare equal to null in Unity, and views without data are skipped
            // too.
            var playersData = _playersDataViews
                .Where(x => x != null)
                .Select(x => x.playerData)
                .Where(x => x != null).ToList();

            // Example: three players, one disabled and the other two AI, gives two enabled but no
            // enabled human, so the warning is shown. Two enabled players with one human passes.
            if(playersData.Count(x => !x.disabled) <= 1 || playersData.Count(x => !x.disabled && !x.isAi) < 1) {
                cantStartGame.gameObject.SetActive(true);
                return;
            }

            // The difficulty lookup passes null if no entry matches the selected difficultyType.
            LoadSceneView.Instance.Load(
                _levelData.sceneName, 
                playersData,
                _levelData.difficultyData.FirstOrDefault(x => x.difficulty == _levelData.difficultyType), _levelData);
        }
    }
}
