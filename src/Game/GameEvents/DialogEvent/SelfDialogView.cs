/*
 * Dialog panel that types a list of messages letter by letter and plays a random voice clip for
 * each message. It opens in three ways: with its own serialized messages, with an explicit message
 * list, or from a SelfDialogEvent, and each Open returns at once while the panel is already
 * active. _currentIndex, the message list and _coroutineHandle are shared by the MEC coroutine
 * _ShowMessage and by Next, Back and Close, which kill the running coroutine before changing
 * state. Close enables the listed objects, destroys the source event and may win the game.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace Game.GameEvents.DialogEvent
{
    public class SelfDialogView : MonoBehaviourSingleton<SelfDialogView>
    {
        #region Unity

        /// <summary>
        /// Seconds a fully typed message stays before auto-advance.
        /// </summary>
        [SerializeField] private float nextMsgDelay;
        /// <summary>
        /// Seconds between typed characters.
        /// </summary>
        [SerializeField] private float scrollSpeed;
        [SerializeField] private Image icon;
        [SerializeField] private Sprite overrideIcon;
        [SerializeField] private TextMeshProUGUI unitName;
        [SerializeField] private TextMeshProUGUI dialog;
        [SerializeField] private List<SelfDialogEventMessage> selfDialogEventMessages;
        [SerializeField] private bool autoNextMessage = true;
        [SerializeField] private AudioSource audioSource;

        private int _currentIndex;
        private List<GameObject> _enableObjectOnClose;

        #endregion

        private CoroutineHandle? _coroutineHandle;

        private SelfDialogEvent _selfDialogEvent;
        /// <summary>
        /// When set, its name replaces the shown name, and its icon is used unless overrideIcon is
        /// set.
        /// </summary>
        public Unit overrideUnit;
        protected override void Awake()
        {
            base.Awake();
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
        }

        #region Manual Unit Presenter

        /// <summary>
        /// Shows the serialized messages starting at the current _currentIndex, which this overload
        /// does not reset, and leaves the name text unchanged.
        /// </summary>
        public void Open()
        {
            if (gameObject.activeSelf) return;
            if (overrideIcon != null)
            {
                icon.sprite = overrideIcon;
            }
            gameObject.SetActive(true);
            _coroutineHandle = Timing.RunCoroutine(_ShowMessage());
        }

        #endregion


        #region SelfDialogEvent

        public void Open(SelfDialogEvent selfDialogEvent)
        {
            // A null unit makes the shared Open use the event's title and stop the current human
            // player's active unit.
            Open(null, selfDialogEvent);
        }

        public void Open(Unit unit, List<SelfDialogEventMessage> messagesToDisplay, Sprite icon, List<GameObject> enableObjectOnClose = null)
        {
            if (gameObject.activeSelf) return;
            _enableObjectOnClose = enableObjectOnClose;
            _currentIndex = 0;
            // Name precedence is overrideUnit, then the passed unit, then the stored event's
            // title. With none of them, the previous name stays.
            if (overrideUnit != null)
            {
                unitName.text = overrideUnit.unitData.unitName.Translate();
            }
            else if (unit != null)
            {
                unitName.text = unit.unitData.unitName.Translate();
            } 
            else if (_selfDialogEvent != null)
            {
                unitName.text = _selfDialogEvent.title.Translate();
            }

            // Without a speaking unit, the current player's active unit is stopped, but only for a
            // human, non-neutral player.
            if (unit == null)
            {
                Player currentPlayer = TurnManager.Instance.GetCurrentPlayer();
                if (currentPlayer != null && !currentPlayer.playerData.isAi && !currentPlayer.playerData.isNeutral)
                {
                    if (currentPlayer.ActiveUnit != null)
                    {
                        currentPlayer.ActiveUnit.turnBasedNavAgent.Stop();
                    }
                }
            }
            selfDialogEventMessages = messagesToDisplay;
            // The icon parameter shadows the field, hence this.icon. Precedence is overrideIcon,
            // then overrideUnit's icon, then the argument.
            if (overrideIcon != null)
            {
                this.icon.sprite = overrideIcon;
            }
            else if (overrideUnit != null)
            {
                this.icon.sprite = overrideUnit.unitData.icons.sprite;
            }
            else
            {
                this.icon.sprite = icon;
            }
            gameObject.SetActive(true);
            _coroutineHandle = Timing.RunCoroutine(_ShowMessage());
        }

        /// <summary>
        /// The event is stored before the shared Open call, because that call takes the title from
        /// it when there is no unit. A dialog already shown keeps its own event.
        /// </summary>
        public void Open(Unit unit, SelfDialogEvent selfDialogEvent)
        {
            if (gameObject.activeSelf) return;
            _selfDialogEvent = selfDialogEvent;
            // A unit's icon is preferred over the event's own icon.
            Open(unit, selfDialogEvent.selfDialogEventMessages, unit != null ? unit.unitData.icon : selfDialogEvent.icon, selfDialogEvent.enableObjectOnClose);
        }

        #endregion

        #region Main

        private void StopAudio()
        {
            if (audioSource == null)
            {
                return;
            }
            audioSource.Stop();
        }

        private void PlayAudio(AudioClip audioClip)
        {
            if (audioSource == null)
            {
                return;
            }
            // Any playing sound is stopped first, so a null clip just silences the source.
            audioSource.Stop();
            if (audioClip != null)
            {
                audioSource.clip = audioClip;
                audioSource.PlayOneShot(audioClip);
            }
        }

        public void Close()
        {
            // The coroutine is killed only if it is still running, then the handle is cleared.
            if (_coroutineHandle.HasValue)
            {
                if (_coroutineHandle.Value.IsRunning)
                {
                    Timing.KillCoroutines(_coroutineHandle.Value);
                }

            }
            _coroutineHandle = null;
            if (_enableObjectOnClose != null)
            {
                // Null entries are skipped, and Unity's null check also skips destroyed objects.
                foreach (GameObject obj in _enableObjectOnClose.Where(x => x != null))
                {
                    obj.SetActive(true);
                }
            }
            bool win = false;
            if (_selfDialogEvent != null)
            {
                // winGame is read before the event object is destroyed, and Win is called only
                // after the panel is hidden.
                win = _selfDialogEvent.winGame;
                Destroy(_selfDialogEvent.gameObject);
                _selfDialogEvent = null;
            }
            StopAudio();
            gameObject.SetActive(false);
            if (win)
            {
                GameManager.Instance.Win();
            }
        }

        private IEnumerator<float> _ShowMessage()
        {
            // Reads the message at _currentIndex; a null entry ends the coroutine without typing
            // or advancing.
            SelfDialogEventMessage currentMsg = selfDialogEventMessages[_currentIndex];
            if (currentMsg == null)
            {
                yield break;
            }
            string msg = currentMsg.message.Translate();
            // Ordering by random keys and taking the first element picks one clip at random. An
            // empty list gives null, and PlayAudio then plays nothing.
            PlayAudio(currentMsg.audioClips.OrderBy(x => UnityEngine.Random.Range(0f, 1000f)).FirstOrDefault());
            // Typing example: for the text Hi! and a scrollSpeed of 0.05, the label shows H, then
            // Hi after 0.05 s, then Hi! after 0.1 s. It then waits nextMsgDelay.
            dialog.text = msg[0].ToString();
            for (int i = 1; i < msg.Length; i++)
            {
                yield return Timing.WaitForSeconds(scrollSpeed);
                dialog.text += msg[i];
            }
            yield return Timing.WaitForSeconds(nextMsgDelay);
            // The handle is cleared before calling Next, so Next treats the message as finished
            // and only advances instead of killing this coroutine. On the last message Next does
            // nothing, and the panel stays open until Close.
            _coroutineHandle = null;
            if (autoNextMessage)
            {
                Next();
            }
        }
        #endregion

        #region Helper functions for next and back
        public void Next()
        {
            // A message that is still typing or waiting is stopped and shown in full before
            // advancing; on the last message that is all a call does. Example: with 3 messages at
            // index 2, Next completes the text, 2 + 1 < 3 fails, and the index stays 2.
            if (_coroutineHandle.HasValue)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
                StopAudio();
                dialog.text = selfDialogEventMessages[_currentIndex].message.Translate();
            }

            if (_currentIndex + 1 < selfDialogEventMessages.Count)
            {
                _currentIndex++;
                _coroutineHandle = Timing.RunCoroutine(_ShowMessage());
            }
        }

        public void Back()
        {
            // At the first message Back does nothing, even while that message is typing.
            if (_currentIndex <= 0)
            {
                return;
            }
            if (_coroutineHandle.HasValue)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
                StopAudio();
                dialog.text = selfDialogEventMessages[_currentIndex].message.Translate();
            }

            // Steps to the previous message and types it from the start.
            if (_currentIndex - 1 >= 0)
            {
                _currentIndex--;
                _coroutineHandle = Timing.RunCoroutine(_ShowMessage());
            }
        }

        #endregion
    }
}
