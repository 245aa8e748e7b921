/*
 * Lists scenario levels, tracks the chosen one and its difficulty, and starts it through the scene
 * loader, re-translating the difficulty label when the language changes. The first Open creates
 * one list item per LevelData and selects the first, and items report clicks through
 * LevelSelected, which deselects the previous item. StartGame passes the scene name, the players,
 * the difficulty entry matching the current choice and the level itself.
 */
using System.Collections.Generic;
using System.Linq;
using GameSelection;
using TMPro;
using UnityEngine;
using Utils.Extensions;

namespace UI.Menu
{
    public class SelectScenarioView : BaseView<SelectScenarioView>, ITranslatable
    {
        private LevelData _selectedData;
        public List<LevelData> levelData;
        [SerializeField] private SelectedLevelInfoView selectedLevelInfoView;
        [SerializeField] private LevelSelectionItemView levelSelectionItemViewPrefab;
        [SerializeField] private Transform itemsTransform;
        public TextMeshProUGUI difficultyText;

        private LevelSelectionItemView _selectionItemView;

        private bool _init = false;

        public override void Open()
        {
            // Items are created once; later opens only refresh the label and detail panel from the
            // current selection.
            if (!_init)
            {
                foreach (var item in levelData)
                {
                    var instanced = Instantiate(levelSelectionItemViewPrefab, itemsTransform);
                    instanced.Init(item, LevelSelected);

                    // Stays true until LevelSelected stores a selection.
                    if (_selectionItemView == null)
                    {
                        instanced.Select();
                    }
                }

                _init = true;
            }

            // Expects at least one level, so that an item has been selected by now.
            _selectedData = _selectionItemView.LevelData;
            difficultyText.text = _selectedData.difficultyType.ToString().Translate();
            selectedLevelInfoView.SelectLevel(_selectedData);

            base.Open();
        }

        private void LevelSelected(LevelSelectionItemView levelSelectionItemView)
        {
            if (_selectionItemView != null)
            {
                _selectionItemView.Deselect();
            }

            _selectionItemView = levelSelectionItemView;
            _selectedData = _selectionItemView.LevelData;
            selectedLevelInfoView.SelectLevel(_selectedData);
        }

        public void SelectDifficulty(int difficultyType)
        {
            // Stored on the LevelData itself, so the choice persists when the view is reopened.
            var selected = (DifficultyType)difficultyType;
            _selectedData.difficultyType = selected;
            difficultyText.text = selected.ToString().Translate();
        }

        public void StartGame()
        {
            if (_selectedData == null)
            {
                return;
            }

            // FirstOrDefault yields null when the level has no entry for the chosen difficulty.
            LoadSceneView.Instance.Load(_selectedData.sceneName, _selectedData.playerData,
                _selectedData.difficultyData.FirstOrDefault(x => x.difficulty == _selectedData.difficultyType),
                _selectedData);
        }

        public void OnLanguageChanged()
        {
            // Before any level is chosen there is no difficulty to show, so the label is left
            // alone.
            if (_selectedData != null)
            {
                    difficultyText.text = _selectedData.difficultyType.ToString().Translate();
            }
        }
    }
}
