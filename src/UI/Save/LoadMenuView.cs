/*
 * Lists game saves as SaveItemView rows, newest first, and lets the user save, load or delete.
 * Opening rebuilds the list. Selecting a row records it and enables the load button, and Load or
 * Delete then act on that row. Loading runs as a MEC coroutine, so the loading object and the
 * stopped world audio get a frame before SaveManager.Load runs.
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
    public class LoadMenuView : BaseView<LoadMenuView>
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
        /// Destroys the old rows and builds new ones from SaveManager's saves sorted by saveTime,
        /// newest first. The selection is cleared and the load button disabled, so after any save
        /// or delete the user must pick a row again.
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

            // The list is refreshed after saving so the new save appears.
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
                // Loading goes by the save's file name, while Delete uses its savePath.
                Load(_selectedItem.gameSaveData.fileSaveName);
            }
        }

        public void Load(string saveName)
        {
            Timing.RunCoroutine(_Load(saveName));
        }
        /// <summary>
        /// Shows the loading object and stops world audio, waits one frame, loads, waits another
        /// frame, then hides the loading object. The waits give a frame between each of these
        /// steps.
        /// </summary>
        public IEnumerator<float> _Load(string saveName)
        {
            if (showLoad != null)
            {
                showLoad.gameObject.SetActive(true);
            }

            if (MonoBehaviourSingleton<WorldManager>.Instance != null)
            {
                MonoBehaviourSingleton<WorldManager>.Instance.StopAudio();
            }
            yield return Timing.WaitForOneFrame;

            MonoBehaviourSingleton<SaveManager>.Instance.Load(saveName);
            yield return Timing.WaitForOneFrame;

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

            MonoBehaviourSingleton<SaveManager>.Instance.Delete(_selectedItem.gameSaveData.savePath);
            Refresh();
        }

        /// <summary>
        /// Only the previously selected row is deselected here. The new row sets its own selected
        /// sprite in SaveItemView.Select.
        /// </summary>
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
