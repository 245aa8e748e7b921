/*
 * Shows one level in a selection list: its icon, translated title and player count. Init binds the
 * LevelData and a selection callback. The background sprite reflects three states, with selected
 * winning over unlocked or locked, which come from Campaign.Instance.IsUnlocked. Select marks the
 * item and passes itself to the callback. Deselect clears the mark without calling back.
 */
using System;
using GameSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Menu {
    public class LevelSelectionItemView : MonoBehaviour, ITranslatable {
        /// <summary>
        /// Not serialized, so it stays null until Init runs. OnEnable and OnLanguageChanged use
        /// that null as their "not yet initialised" check.
        /// </summary>
        [NonSerialized]
        public LevelData LevelData;

        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image background;
        
        [SerializeField]
        private TextMeshProUGUI title;
        
        [SerializeField]
        private TextMeshProUGUI playersCount;
        
        [SerializeField]
        private Button button;
        
        [SerializeField]
        private Sprite normalBg;
        [SerializeField]
        private Sprite lockedBg;
        [SerializeField]
        private Sprite selectedBg;

        private bool _isSelected = false;

        public delegate void LevelSelected(LevelSelectionItemView levelSelectionItemView);

        private LevelSelected _levelSelected;
        
        public void Init(LevelData levelData, LevelSelected levelSelected) {
            LevelData = levelData;
            this._levelSelected = levelSelected;

            icon.sprite = levelData.icon;
            
            title.text = levelData.title.Translate();
            playersCount.text = levelData.playerData.Count.ToString();
            _isSelected = false;
            SetBg();
        }

        /// <summary>
        /// Recomputes the background whenever the item is shown again, since the unlock state may
        /// have changed while it was hidden. It is skipped before Init because SetBg needs
        /// LevelData.
        /// </summary>
        private void OnEnable() {
            if(LevelData == null) {
                return;
            }
            SetBg();
        }

        public void SetBg() {
            if(_isSelected) {
                background.sprite = selectedBg;
                return;
            }
            
            background.sprite = Campaign.Instance.IsUnlocked(LevelData) ? normalBg : lockedBg;
        }

        /// <summary>
        /// Locked or already selected items return without calling back, so repeated clicks fire
        /// the callback only once per selection.
        /// </summary>
        public void Select() {
            if(!Campaign.Instance.IsUnlocked(LevelData)) {
                return;
            }
            if(_isSelected) {
                return;
            }

            _isSelected = true;
            SetBg();
            
            // Runs after the background is updated. The null-conditional lets the item be
            // initialised without a callback.
            _levelSelected?.Invoke(this);

        }


        /// <summary>
        /// Unlike Select, this has no unlock check and does not call the callback.
        /// </summary>
        public void Deselect() {
            _isSelected = false;
            SetBg();
        }

        public void OnLanguageChanged() {
            if(LevelData != null) {
                title.text = LevelData.title.Translate();
            }
        }
    }
}
