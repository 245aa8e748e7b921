/*
 * Lists campaign levels, tracks which one is chosen and at what difficulty, and hands it to the
 * scene loader. The first Open spawns one list item per LevelData and selects the first; items
 * report clicks through LevelSelected, which deselects the previous item so only one stays
 * selected. StartGame loads the chosen level's scene with the difficulty entry matching the
 * current choice.
 */
using System.Collections.Generic;
using System.Linq;
using GameSelection;
using TMPro;
using UnityEngine;
using Utils.Extensions;

namespace UI.Menu
{
    public class SelectCampaignView : BaseView<SelectCampaignView>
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
            // Items are spawned only on the first Open; later opens reuse them and just refresh
            // the label and detail panel.
            if (!_init)
            {
                foreach (var item in levelData)
                {
                    var instanced = Instantiate(levelSelectionItemViewPrefab, itemsTransform);
                    instanced.Init(item, LevelSelected);

                    // This check passes until _selectionItemView is set, which happens only in
                    // LevelSelected.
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
            // The UI passes an int that is cast straight to DifficultyType; the choice is written
            // onto the LevelData itself.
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

            // The difficulty entry is null when no entry matches the chosen difficulty.
            LoadSceneView.Instance.Load(_selectedData.sceneName, _selectedData.playerData,
                _selectedData.difficultyData.FirstOrDefault(x => x.difficulty == _selectedData.difficultyType),
                _selectedData);
        }
    }
}
