/*
 * One save shown as a row in either the save menu or the load menu. Each Init overload stores the
 * save data, links the row to one menu and clears the other reference, so Select reports to the
 * menu that built the row. Both overloads show the map icon and translated title from the
 * GameObjectManager level data whose id matches the save. They also show a label made of the name,
 * an optional number suffix and the save time.
 */
using System.Linq;
using GameSelection;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utils.Extensions;

namespace UI.Save
{
    public class SaveItemView : MonoBehaviour
    {
        [System.NonSerialized]
        public GameSaveData gameSaveData;
        private SaveMenuView _saveMenuView;
        private LoadMenuView _loadMenuView;

        public TextMeshProUGUI mapName;
        public TextMeshProUGUI saveName;
        public Image mapImage;
        public Image background;
        public Sprite backgroundSelected;
        public Sprite backgroundNotSelected;

        public void Init(SaveMenuView saveMenuView, GameSaveData gameSaveData)
        {
            this._saveMenuView = saveMenuView;
            this._loadMenuView = null;
            this.gameSaveData = gameSaveData;

            // If no level matches, the map image and name keep their prefab values.
            LevelData levelData =  MonoBehaviourSingleton<GameObjectManager>.Instance.levelData.FirstOrDefault(x => x.id == gameSaveData.levelDataId);
            if (levelData != null)
            {
                this.mapImage.sprite = levelData.icon;
                this.mapName.text = levelData.title.Translate();
            }
            // The number is appended only when it is above zero. A save named Camp with number 2
            // shows Camp_2 followed by its time; with number 0 it shows Camp and the time.
            saveName.text = $"{gameSaveData.name}{(gameSaveData.number > 0 ? "_" + gameSaveData.number : string.Empty)} {gameSaveData.saveTime}";
            this.background.sprite = this.backgroundNotSelected;
        }

        public void Init(LoadMenuView loadMenuView, GameSaveData gameSaveData)
        {
            this._saveMenuView = null;
            this._loadMenuView = loadMenuView;
            this.gameSaveData = gameSaveData;

            LevelData levelData = MonoBehaviourSingleton<GameObjectManager>.Instance.levelData.FirstOrDefault(x => x.id == gameSaveData.levelDataId);
            if (levelData != null)
            {
                this.mapImage.sprite = levelData.icon;
                this.mapName.text = levelData.title.Translate();
            }
            saveName.text = $"{gameSaveData.name}{(gameSaveData.number > 0 ? "_" + gameSaveData.number : string.Empty)} {gameSaveData.saveTime}";
            this.background.sprite = this.backgroundNotSelected;
        }

        /// <summary>
        /// Tells the owning menu first, which deselects the previously chosen row, then shows this
        /// row as selected. Picking the same row again deselects it and then reapplies the selected
        /// sprite, so it stays selected.
        /// </summary>
        public void Select()
        {
            if (_saveMenuView != null)
            {
                _saveMenuView.Select(this);
            }
            if (_loadMenuView != null)
            {
                _loadMenuView.Select(this);
            }
            this.background.sprite = this.backgroundSelected;
        }

        public void Deselect()
        {
            this.background.sprite = this.backgroundNotSelected;
        }

    }
}
