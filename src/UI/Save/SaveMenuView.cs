/*
 * The same save list as the load menu. It shows rows for every save, newest first, and rebuilds
 * them on opening, after saving and after deleting. Load and Delete act on the one selected row.
 * Unlike the load menu, Load here calls SaveManager.Load directly within the same call, without a
 * coroutine and without stopping world audio.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using MEC;
using SaveSystem;
using UI.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Save
{
    public class SaveMenuView : BaseView<SaveMenuView>
    {
        public SaveItemView saveItemPrefab;
        public Transform saveItemsTransform;
        private SaveItemView _selectedItem;
        private List<SaveItemView> _saveItemViews;
        public Button loadButton;
        public GameObject showSave;
        public GameObject showLoad;

        public override void Open()
        {
            Refresh();
            base.Open();
        }

        /// <summary>
        /// Rows are built with the SaveMenuView Init overload, so their Select calls come back to
        /// this menu. The load button stays disabled until a row is selected.
        /// </summary>
        private void Refresh()
        {
            _selectedItem = null;
            if (_saveItemViews != null)
            {
                foreach (var item in _saveItemViews)
                {
                    Destroy(item.gameObject);
                }
                _saveItemViews.Clear();
            }

            _saveItemViews = new List<SaveItemView>();
            foreach (GameSaveData gameSaveData in MonoBehaviourSingleton<SaveManager>.Instance.gameSaves.OrderByDescending(x => x.saveTime))
            {
                SaveItemView saveItemView = Instantiate(saveItemPrefab, saveItemsTransform);
                saveItemView.Init(this, gameSaveData); 
                _saveItemViews.Add(saveItemView);
            }
            loadButton.interactable = false;
        }

        public void Save()
        {
            if (showSave != null)
            {
                showSave.gameObject.SetActive(true);
            }

            MonoBehaviourSingleton<SaveManager>.Instance.Save();
            Refresh();

            if (showSave != null)
            {
                showSave.gameObject.SetActive(false);
            }
        }

        public void Load()
        {
          
            if (_selectedItem != null)
            {
                // Uses the save's file name, while Delete uses its savePath.
                Load(_selectedItem.gameSaveData.fileSaveName);
            }
        }

        public void Load(string saveName)
        {
            // The loading object is shown and hidden within this one call, around the synchronous
            // load.
            if (showLoad != null)
            {
                showLoad.gameObject.SetActive(true);
            }

            MonoBehaviourSingleton<SaveManager>.Instance.Load(saveName);

            if (showLoad != null)
            {
                showLoad.gameObject.SetActive(false);
            }
        }


        public void Delete()
        {
            if (_selectedItem == null)
            {
                return;
            }

            // Deletes the selected save by its path and rebuilds the list, which also clears the
            // selection.
            MonoBehaviourSingleton<SaveManager>.Instance.Delete(_selectedItem.gameSaveData.savePath);
            Refresh();
        }

        public void Select(SaveItemView saveItemView)
        {
            if (_selectedItem != null)
            {
                _selectedItem.Deselect();
            }

            _selectedItem = saveItemView;
            loadButton.interactable = true;
        }
    }
}
