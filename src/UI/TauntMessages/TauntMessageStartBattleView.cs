/*
 * Pre-battle dialog between an attacker unit and a defender unit. Show fills both portraits and,
 * if dialogs are enabled, starts an exchange in which the speaking unit alternates. The first
 * taunt is a random Attack message aimed at the other unit's fraction, and each later one is a
 * random reply to the previous message's id. Each message is typed out one character at a time by
 * a MEC coroutine; after a delay the next message follows on its own, or at once through Next.
 * StartBattle and QuickBattle stop the typing and pass both units on.
 */
using System.Collections.Generic;
using System.Linq;
using DradariaSettings;
using Game;
using Game.World.Players.Units;
using MEC;
using TauntMessages;
using UI.World.QuickBattle;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.TauntMessages
{
    public class TauntMessageStartBattleView : MonoBehaviourSingleton<TauntMessageStartBattleView>
    {
        /// <summary>
        /// Unit image in dialog box
        /// </summary>
        [SerializeField]
        private Image attackerImage;
        /// <summary>
        /// Unit image in dialog box
        /// </summary>
        [SerializeField]
        private Image defenderImage;
        /// <summary>
        /// Unit name in dialog box
        /// </summary>
        [SerializeField]
        private TMPro.TextMeshProUGUI unitName;

        /// <summary>
        /// Dialog
        /// </summary>
        [SerializeField]
        private TMPro.TextMeshProUGUI dialog;
        /// <summary>
        /// Scroll speed
        /// </summary>
        [SerializeField]
        private float scrollSpeed;
        /// <summary>
        /// Delay to next message
        /// </summary>
        [SerializeField]
        private float nextMsgDelay;
        /// <summary>
        /// Audio source
        /// </summary>
        [SerializeField]
        private AudioSource audioSource;
        /// <summary>
        /// Unit which started duel
        /// </summary>
        private Unit _attacker;
        /// <summary>
        /// Defender unit
        /// </summary>
        private Unit _defender;

        /// <summary>
        /// Unit who said currentTauntMessage
        /// </summary>
        private Unit _current;
        /// <summary>
        /// Coroutine handle from MEC
        /// </summary>
        private CoroutineHandle? _coroutineHandle;
        /// <summary>
        /// Current taunt meesage
        /// </summary>
        private TauntMessage currentTauntMessage;
        /// <summary>
        /// Allows to click Next Message button
        /// </summary>
        private bool canClickNext;
        /// <summary>
        /// Next msg btn
        /// </summary>
        public Button nextBtn;
        /// <summary>
        /// Time.time of the last accepted StartBattle or QuickBattle press. The start value of -1
        /// lets the first press through.
        /// </summary>
        private float lastStartBattle = -1f;
        /// <summary>
        /// Does nothing while the dialog is already open. _current starts as the attacker, but
        /// GetNextMessage switches the speaker before choosing a message, so the first message
        /// comes from the defender.
        /// </summary>
        public void Show(Unit attacker, Unit defender)
        {
            if (gameObject.activeSelf)
            {
                return;
            }
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }            
            _attacker = attacker;
            _defender = defender;
            _current = _attacker;

            attackerImage.sprite = attacker.unitData.icons.dialogIcon;
            defenderImage.sprite = defender.unitData.icons.dialogIcon;
            gameObject.SetActive(true);
            canClickNext = true;
            nextBtn.interactable = true;
            dialog.text = string.Empty;
            unitName.text = string.Empty;

            // With dialogs turned off, the box opens empty and no message is typed.
            if (SettingsManager.Settings.showDialogs)
            {
                GetNextMessage();
            }
        }

        /// <summary>
        /// Plays the clip, writes the first character, then adds one character every scrollSpeed
        /// seconds. For a 5-character message with scrollSpeed 0.05, the text is complete after 0.2
        /// seconds. After a further nextMsgDelay seconds it moves on if more messages are allowed.
        /// </summary>
        private IEnumerator<float> _ShowMessage(TauntMessage tauntMessage)
        {                  
            PlayClip(tauntMessage.audioClip);
            
            string msg = tauntMessage.message.Translate();
            dialog.text = msg[0].ToString();
            for (int i = 1; i < msg.Length; i++)
            {
                yield return Timing.WaitForSeconds(scrollSpeed);
                dialog.text += msg[i].ToString();
            }
            yield return Timing.WaitForSeconds(nextMsgDelay);
            // The handle is cleared before calling Next, so Next does not try to kill this
            // coroutine, which is already finishing.
            _coroutineHandle = null;

            if (canClickNext)
            {
                Next();
            }
            else
            {
                nextBtn.interactable = false;
            }
        }

        public void Next()
        {
            // A message that is still typing is stopped and shown in full before moving on, so the
            // click finishes the current text instead of losing it.
            if (_coroutineHandle != null && currentTauntMessage != null)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
                dialog.text = currentTauntMessage.message.Translate();
            }

            // canClickNext becomes false once a speaker has no collection or no matching message,
            // which ends the exchange.
            if (!canClickNext)
            {
                nextBtn.interactable = false;
                return;
            }

            GetNextMessage();
        }

        public void StartBattle()
        {
            // The press is ignored while the quick battle view is open, or within half a second of
            // the last accepted press. For example, a press at 10.0 blocks every press up to and
            // including 10.5.
            if (MonoBehaviourSingleton<QuickBattleView>.Instance.gameObject.activeSelf || (lastStartBattle + 0.5f) >= Time.time)
            {
                return;
            }
            lastStartBattle = Time.time;

            // Stops the typing coroutine and drops the current message, so nothing keeps writing
            // into the dialog once the battle starts.
            if (_coroutineHandle != null && currentTauntMessage != null)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
                currentTauntMessage = null;
            }
            MonoBehaviourSingleton<GameManager>.Instance.StartBattle(_attacker, _defender, null);
            // Closing also stops any taunt clip that is still playing.
            Close();
        }

        public void QuickBattle()
        {
            if (MonoBehaviourSingleton<QuickBattleView>.Instance.gameObject.activeSelf || (lastStartBattle + 0.5f) >= Time.time)
            {
                return;
            }
            lastStartBattle = Time.time;

            if (_coroutineHandle != null && currentTauntMessage != null)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
                currentTauntMessage = null;
            }
            // Unlike StartBattle, this leaves the dialog open and passes the two units to the
            // quick battle view.
            MonoBehaviourSingleton<QuickBattleView>.Instance.Init(_attacker, _defender, null);
        }

        public void Close()
        {
            StopClip();
            this.gameObject.SetActive(false);
        }

        private void GetNextMessage()
        {
            // This checks the speaker from before the switch, so on the first call an attacker
            // with no collection stops the exchange before anything is said.
            if (_current.unitData.tauntMessageCollection == null)
                return;

            // The speaker alternates on every call.
            if (_current == _attacker)
            {
                _current = _defender;
            }
            else
            {
                _current = _attacker;
            }

            // A new speaker with no collection ends the exchange and disables the Next button at
            // once.
            if (_current.unitData.tauntMessageCollection == null)
            {
                currentTauntMessage = null;
                canClickNext = false;
                nextBtn.interactable = false;
                return;
            }

            // target is the unit being spoken to; messages are filtered by its fraction.
            Unit target = _attacker;
            if (_current == _attacker)
            {
                target = _defender;
            }

            // With no previous message, only messages for the Attack event qualify. Otherwise only
            // replies whose responseToIds contain the previous message's id qualify. Ordering by
            // fresh Guids shuffles the matches, so FirstOrDefault picks one at random, or null if
            // none match.
            if (currentTauntMessage == null)
            {
                currentTauntMessage = _current.unitData.tauntMessageCollection.GetMessages()
                    .Where(x => x != null && x.tauntMessageEvents!=null && x.tauntMessageEvents.Contains(TauntMessageEvent.Attack) &&
                    x.toFractions != null && x.toFractions.Contains(target.unitData.fraction)).
                    OrderBy(x => System.Guid.NewGuid()).FirstOrDefault();
            }
            else
            {
                currentTauntMessage = _current.unitData.tauntMessageCollection.GetMessages()
                    .Where(x => x != null && x.responseToIds!=null && x.responseToIds.Contains(currentTauntMessage.id) &&
                    x.toFractions != null && x.toFractions.Contains(target.unitData.fraction)).
                    OrderBy(x => System.Guid.NewGuid()).FirstOrDefault();
            }

            // When nothing matches, canClickNext becomes false but the button stays enabled. The
            // next call to Next then disables it.
            if (currentTauntMessage != null)
            {
                unitName.text = _current.unitData.unitName.Translate();
                _coroutineHandle = Timing.RunCoroutine(_ShowMessage(currentTauntMessage));
            }
            else
            {
                canClickNext = false;
            }
        }

        private void PlayClip(AudioClip audioClip)
        {
            // A missing AudioSource, even after Show tried GetComponent, makes playback do
            // nothing.
            if (audioSource == null)
                return;

            audioSource.PlayOneShot(audioClip);
        }

        private void StopClip()
        {
            if (audioSource == null)
                return;

            audioSource.Stop();
        }
    }
}
