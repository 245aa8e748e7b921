/*
 * One clickable entry in a quest list: shows a quest's title and icon and passes that quest to the
 * callback given at Init when it is clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils.Extensions;

namespace Game.World.Quests.Ui
{
    public class QuestListViewItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private Image icon;

        private Quest _quest;
        private Action<Quest> _onSelected;

        public void Init(Quest quest, Action<Quest> onSelected)
        {
            _quest = quest;
            _onSelected = onSelected;
            title.text = quest.title.Translate();
            icon.sprite = quest.icon;
        }

        /// <summary>
        /// Does nothing if Init has not been called, since the callback is null.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            _onSelected?.Invoke(_quest);
        }
    }
}
