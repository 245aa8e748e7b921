/*
 * Fallback panel for buildings without a specialised view. It fills a title with the building's
 * translated name and a description from the building, then opens through BaseView.
 */
using Game.World.Buildings;
using TMPro;
using UI.Menu;
using UnityEngine;
using Utils.Extensions;

namespace UI.World.BuildingsViews
{
    public class DefaultBuildingView : BaseView<DefaultBuildingView>
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI description;

        public void Open(Building building)
        {
            title.text = building.buildingData.buildingName.Translate();
            description.text = building.GetDescription();
            Open();
        }
    }
}
