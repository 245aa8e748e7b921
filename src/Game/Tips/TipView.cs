using System;
using UI.Menu;
using Utils.Extensions;
using TMPro;

namespace Game.Tips
{
    public class TipView : BaseView<TipView>
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI message;

        private TipData _tipData;
        private Action _onCloseAction;
        
        /// <summary>
        /// The close callback and tip data are kept so Close and DontShowAgain act on the tip
        /// currently shown.
        /// </summary>
        public void Show(TipData tipData, Action onClose = null)
        {
            _onCloseAction = onClose;
            _tipData = tipData;
            title.text = tipData.title.Translate();
            message.text = tipData.message.Translate();

            Open();
        }

        public void DontShowAgain()
        {
            MonoBehaviourSingleton<TipsManager>.Instance.DontShowAgain(_tipData);
        }

        public override void Close()
        {
            // The view closes before the callback, so a tip the callback opens stays shown.
            base.Close();
            _onCloseAction?.Invoke();
        }
    }
}
