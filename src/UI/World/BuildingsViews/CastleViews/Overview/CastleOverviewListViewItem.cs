using Game.World.Buildings.Castles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.Overview
{
    /// <summary>
    /// One row in the castle list. It removes itself when its castle is destroyed.
    /// </summary>
    public class CastleOverviewListViewItem : MonoBehaviour
    {
        private Castle _castle;
        public Image icon;
        public TextMeshProUGUI castleName;
        public void Init(Castle castle)
        {
            _castle = castle;
            // The handler is never removed, so a destroyed item can still receive this event.
            castle.OnCastleDestroy += OnCastleDestroy;
            icon.sprite = castle.buildingData.icon;
            castleName.text = castle.buildingData.buildingName.Translate();
        }

        public void OnCastleDestroy()
        {
            Destroy(gameObject);
        }

        public void OpenCastle()
        {
            BuildingsViewsManager.Instance.Open(_castle);
        }
    }
}
