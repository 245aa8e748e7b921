/*
 * A map event that opens a SelfDialogView with its title, icon and messages.
 * SelfDialogEventMessage pairs a message key with optional voice clips, and the view plays one of
 * them at random. The event hides itself when it opens the dialog; the view destroys it on close
 * and reads winGame there.
 */
using System;
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.GameEvents.DialogEvent
{
    [Serializable]
    public class SelfDialogEventMessage
    {
        public string message;
        public List<AudioClip> audioClips;
    }

    public class SelfDialogEvent : GameEvent
    {
        public Sprite icon;
        public string title;
        public List<SelfDialogEventMessage> selfDialogEventMessages;
        public List<GameObject> enableObjectOnClose;
        public bool winGame;
        private bool _canOpen = true;
        protected override void Awake()
        {
            _canOpen = true;
        }
        protected override void EventTriggered(Unit targetUnit)
        {
            if (targetUnit != null)
            {
                // A unit-triggered event opens only for a unit whose player has data and is not
                // AI.
                if (targetUnit.Player.playerData == null || targetUnit.Player.playerData.isAi)
                {
                    return;
                }
            }
            if (gameObject.activeSelf && _canOpen)
            {
                if (targetUnit != null)
                {
                    // The triggering unit's movement is stopped before the dialog opens.
                    targetUnit.turnBasedNavAgent.Stop();
                }
                // Clearing _canOpen and deactivating the object stop a second trigger from opening
                // the dialog again.
                _canOpen = false;
                gameObject.SetActive(false);
                MonoBehaviourSingleton<SelfDialogView>.Instance.Open(targetUnit, this);
            }
        }

        protected override void EventTriggered()
        {
            if (gameObject.activeSelf && _canOpen)
            {
                _canOpen = false;
                gameObject.SetActive(false);
                MonoBehaviourSingleton<SelfDialogView>.Instance.Open(this);
            }
        }

    }
}
