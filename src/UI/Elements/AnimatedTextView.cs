/*
 * Plays a sequence of texts as a typewriter effect, with a voice clip for each entry. After
 * startDelay seconds the display appears and the first entry types out one character every delay
 * seconds. Next moves to the following entry and cuts off the one still typing. Coroutines run
 * through the MEC Timing scheduler, and the current handle is kept so Next can stop it.
 */
using System.Collections.Generic;
using MEC;
using TMPro;
using UI.Battle;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Elements
{
    public class AnimatedTextView : MonoBehaviour
    {
        public float startDelay = 2f;
        public float delay = 0.02f;
        /// <summary>
        /// Index into texts of the entry being shown; Next increments it before checking bounds.
        /// </summary>
        private int _currentIndex;
        public List<AnimatedTextData> texts;
        public TextMeshProUGUI textDisplay;
        private CoroutineHandle? _handle;
        public Button nextButton;
        public GameObject display;
        public AudioSource audioSource;

        private void Start()
        {
            CheckNext();
            Timing.RunCoroutine(OnStart());
        }

        private IEnumerator<float> OnStart()
        {
            yield return Timing.WaitForSeconds(startDelay);
            display.SetActive(true);
            _handle = Timing.RunCoroutine(AnimateNextText());
        }

        private IEnumerator<float> AnimateNextText()
        {
            // The entry is read at this index, so texts must hold at least one entry by the time
            // the start delay ends.
            var data = texts[_currentIndex];
            string targetString = data.text.Translate();
            audioSource.clip = data.audioClip;
            audioSource.Play();
            // The loop runs up to Length inclusive so the last step shows the whole string; a
            // 10-character text takes 11 steps, about 0.22 s at the default 0.02 s delay.
            for (var i = 0; i <= targetString.Length; i++)
            {
                textDisplay.text = targetString.Substring(0, i);
                yield return Timing.WaitForSeconds(delay);
            }

            audioSource.Stop();
        }

        public void Next()
        {
            // Past the last entry the call just returns, though the index still grows with every
            // further press.
            if (++_currentIndex >= texts.Count) return;
            CheckNext();
            // The running entry's audio and typing are stopped before a new coroutine starts, so
            // two entries never type into the display at once.
            if (_handle != null && _handle.Value.IsRunning)
            {
                audioSource.Stop();
                Timing.KillCoroutines(_handle.Value);
            }

            _handle = Timing.RunCoroutine(AnimateNextText());
        }

        private void CheckNext()
        {
            if (_currentIndex >= texts.Count) nextButton.interactable = false;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }

    [System.Serializable]
    public class AnimatedTextData
    {
        public string text;
        public AudioClip audioClip;
    }
}
