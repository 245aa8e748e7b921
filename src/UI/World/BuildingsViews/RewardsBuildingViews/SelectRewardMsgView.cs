using TMPro;
using UI.Menu;
using UnityEngine;

namespace UI.World.BuildingsViews.RewardsBuildingViews
{
    /// <summary>
    /// Popout telling the player how many rewards are still to be chosen before taking them.
    /// </summary>
    public class SelectRewardMsgView : BaseView<SelectRewardMsgView>
    {
        [SerializeField] private TextMeshProUGUI countText;

        public void Open(int count)
        {
            countText.text = count.ToString();
            Open();
        }
    }
}
