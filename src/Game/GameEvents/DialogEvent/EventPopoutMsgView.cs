/*
 * Popup view that sets its label to the translated message and then opens through BaseView's Open.
 */
using TMPro;
using UI.Menu;
using UnityEngine;
using Utils.Extensions;

namespace Game.GameEvents.DialogEvent
{
    public class EventPopoutMsgView : BaseView<EventPopoutMsgView>
    {
        [SerializeField] private TextMeshProUGUI text;

        public void Open(string msg)
        {
            text.text = msg.Translate();
            Open();
        }
    }
}
