/*
 * Displays a single win or lose condition as its icon and translated title; SelectedLevelInfoView
 * spawns one per condition.
 */
using GameSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Menu
{
    public class WinLoseConditionView : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI title;

        public void Init(WinLoseInfo winLoseInfo)
        {
            icon.sprite = winLoseInfo.icon;
            title.text = winLoseInfo.title.Translate();
        }
    }
}
