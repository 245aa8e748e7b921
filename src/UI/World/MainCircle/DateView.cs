/*
 * Shows the in-game week, month and year as text, and the day as a fill fraction of a seven-day
 * dial. Start subscribes UpdateView to TurnManager's day, week, month and year end events and to
 * its force-update event, then draws once. The properties read TurnManager on every access, so
 * each redraw uses current values.
 */
using Game.World.GameManagers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.MainCircle
{
    public class DateView : MonoBehaviour
    {
        [SerializeField]
        public TextMeshProUGUI weekText;
        [SerializeField]
        public TextMeshProUGUI monthText;
        [SerializeField]
        public TextMeshProUGUI yearText;
        [SerializeField]
        private Image turnsImage;

        private void Start()
        {
            TurnManager.Instance.OnDayEnd += UpdateView;
            TurnManager.Instance.OnWeekEnd += UpdateView;
            TurnManager.Instance.OnMonthEnd += UpdateView;
            TurnManager.Instance.OnYearEnd += UpdateView;
            TurnManager.Instance.ForceUpdate += UpdateView;

            UpdateView();
        }

        private int day => TurnManager.Instance.day;
        private int week => TurnManager.Instance.week;
        private int month => TurnManager.Instance.month;
        private int year => TurnManager.Instance.year;

        private void UpdateView()
        {
            weekText.text = "W: " + week;
            monthText.text = "M: " + month;
            yearText.text = "Y: " + year;
            // Example: day 3 fills 3/7, about 0.43. The float cast avoids integer division, which
            // would give 0 for every day below 7.
            turnsImage.fillAmount = (float) day / 7f;
        }
    }
}
