/*
 * Plays a video and then loads sceneToLoad. A MEC coroutine waits delayBeforeCheck, then polls
 * once per frame while the video is playing. Either skip key stops the video early and deactivates
 * this object. In every case target is reactivated just before the scene load.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace UI {
    public class VideoScene : MonoBehaviour {
        public VideoPlayer videoPlayer;
        public string sceneToLoad;
        public float delayBeforeCheck = 0.5f;
        public KeyCode skipVideoKey = KeyCode.Space;
        public KeyCode skipVideoKey2 = KeyCode.Escape;
        public GameObject target;

        private void Start() {
            Timing.RunCoroutine( _PlayVideo());
            // target stays hidden while the video runs and is shown again only after the loop
            // ends.
            target.SetActive(false);
        }
        
        private IEnumerator<float> _PlayVideo() {
            // Without this wait, a player that does not yet report isPlaying would end the loop at
            // once and load the scene immediately.
            yield return Timing.WaitForSeconds(delayBeforeCheck);

            while (videoPlayer.isPlaying) {
                if (Input.GetKeyDown(skipVideoKey) || Input.GetKeyDown(skipVideoKey2)) {
                    videoPlayer.Stop();
                    this.gameObject.SetActive(false);
                    break;
                }
                
                yield return Timing.WaitForOneFrame;
            }
            
            target.SetActive(true);
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
