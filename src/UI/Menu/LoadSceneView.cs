/*
 * A persistent loading screen that carries game-start data across a scene load and shows load
 * progress. Each Load variant first sets the public data fields for one kind of start: a plain
 * scene, a saved world, the tutorial, or a level with chosen players and difficulty. It then shows
 * the screen, resets the progress display and runs StartLoad. StartLoad fades in, loads the scene
 * asynchronously while updating the text and fill, then fades out and hides the object. The data
 * fields are not cleared afterwards, so they stay readable through Instance after the new scene is
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.World.Players;
using GameSelection;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Menu {
    public class LoadSceneView : MonoBehaviourSingleton<LoadSceneView> {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI percentLoaded;
        public Image loadFill;
        private AsyncOperation _loadingOperation;

        public List<PlayerData> players;
        public DifficultyData difficultyData;
        public WorldSaveData worldSaveData;
        public LevelData levelData;
        public LevelData tutorial;

        protected override void Awake() {
            base.Awake();
            // Without this, the object and its running coroutine would be destroyed when the scene
            // it lives in is unloaded, and the load would never finish its fade-out.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// This overload leaves every data field as the previous call set it.
        /// </summary>
        public void Load(string scene) {
            // The object is activated before StartCoroutine because a coroutine cannot be started
            // on an inactive GameObject.
            gameObject.SetActive(true);

            _loadingOperation = null;
            percentLoaded.text = "0%";
            loadFill.fillAmount = 0;
            StartCoroutine(StartLoad(scene));
        }

        /// <summary>
        /// Clears players and difficulty but leaves levelData untouched.
        /// </summary>
        public void Load(string scene, WorldSaveData worldSaveData) {
            this.worldSaveData = worldSaveData;
            players = null;
            difficultyData = null;
            
            gameObject.SetActive(true);

            _loadingOperation = null;
            percentLoaded.text = "0%";
            loadFill.fillAmount = 0;
            StartCoroutine(StartLoad(scene));
        }

        public void LoadTutorial(string scene) {
            levelData = tutorial;
            worldSaveData = null;

            players = levelData.playerData;
            // FirstOrDefault yields null if the tutorial has no difficulty entry for its
            // difficultyType.
            difficultyData = levelData.difficultyData.FirstOrDefault(x => x.difficulty == levelData.difficultyType);
            
            gameObject.SetActive(true);

            _loadingOperation = null;
            percentLoaded.text = "0%";
            loadFill.fillAmount = 0;
            StartCoroutine(StartLoad(scene));
        }

        public void Load(string scene, List<PlayerData> players, DifficultyData difficultyData, LevelData levelData) {
            worldSaveData = null;
            this.levelData = levelData;
            this.players = players;
            this.difficultyData = difficultyData;
            
            gameObject.SetActive(true);

            _loadingOperation = null;
            percentLoaded.text = "0%";
            loadFill.fillAmount = 0;
            StartCoroutine(StartLoad(scene));
        }

        private IEnumerator StartLoad(string sceneToLoad) {
            yield return StartCoroutine(FadeLoadingScreen(1, 1));
            
            _loadingOperation = SceneManager.LoadSceneAsync(sceneToLoad);
            while (!_loadingOperation.isDone) {
                // Progress runs from 0 to 1, so a progress of 0.456 shows "46%".
                percentLoaded.text = $"{Mathf.Round(_loadingOperation.progress * 100)}%";
                loadFill.fillAmount = _loadingOperation.progress;
                // Updates once per physics step rather than once per rendered frame.
                yield return new WaitForFixedUpdate();
            }

            yield return StartCoroutine(FadeLoadingScreen(0, 1));
            gameObject.SetActive(false);

            _loadingOperation = null;
        }

        /// <summary>
        /// Lerps from whatever alpha the group has now, so a fade can start mid-way. With duration
        /// 1, after 0.25s the alpha is a quarter of the way to the target. The loop exits before
        /// the fraction reaches 1, so the final assignment snaps to the exact target. A duration of
        /// 0 skips the loop entirely.
        /// </summary>
        private IEnumerator FadeLoadingScreen(float targetValue, float duration) {
            float startValue = canvasGroup.alpha;
            float time = 0;

            while (time < duration) {
                canvasGroup.alpha = Mathf.Lerp(startValue, targetValue, time / duration);
                time += Time.deltaTime;
                yield return null;
            }

            canvasGroup.alpha = targetValue;
        }
    }
}
