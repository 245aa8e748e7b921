/*
 * Shows the turn calendar in the castle screen: each time the castle view opens, the year, month
 * and week are written as labelled text, and the day within the week drives an image fill.
 */
using Game.World.GameManagers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews
{
    public class CastleRightPanelView : MonoBehaviour
    {
        public TextMeshProUGUI yearText;
        public TextMeshProUGUI monthText;
        public TextMeshProUGUI weekText;
        public Image image;

        void Awake()
        {
            // Subscribing here means the calendar is redrawn on every castle opening, not per
            // frame, so it shows the turn state at the moment the castle was opened.
            MonoBehaviourSingleton<CastleView>.Instance.OnCastleViewOpen += InstanceOnOnCastleViewOpen;
        }

        void InstanceOnOnCastleViewOpen(Game.World.Buildings.Castles.Castle castle)
        {
            InitCalendar();
        }

        public void InitCalendar()
        {
            yearText.text = "Y: " + MonoBehaviourSingleton<TurnManager>.Instance.year.ToString();
            monthText.text = "M: " + MonoBehaviourSingleton<TurnManager>.Instance.month.ToString();
            weekText.text = "W: " + MonoBehaviourSingleton<TurnManager>.Instance.week.ToString();
            // The float cast keeps the fraction, so day 3 fills 3/7, about 0.43, of the image.
            image.fillAmount = (float)MonoBehaviourSingleton<TurnManager>.Instance.day / 7;
        }
    }
}
