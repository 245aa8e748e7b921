/*
 * Shows one requirement as a row: its icon, its translated title, and a text colour chosen by
 * whether the requirement is met.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.RequirementViews
{
    public class RequirementView : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI text;
        public Color notMeetRequirementColor;
        public Color meetRequirementColor;

        public void Init(IRequirement requirement)
        {
            this.icon.sprite = requirement.Icon;
            this.text.text = requirement.Title.Translate();
            this.text.color = requirement.RequirementMeet ? meetRequirementColor : notMeetRequirementColor;
        }
    }
}
