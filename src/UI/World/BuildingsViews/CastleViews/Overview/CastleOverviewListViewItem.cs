/*
 * Shows one castle as a list row with its icon and translated name, opens that castle when
 * clicked, and destroys itself when the castle raises OnCastleDestroy.
 */
using Game.World.Buildings.Castles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.Overview
{
    public class CastleOverviewListViewItem : MonoBehaviour
    {
        private Castle _castle;
        public Image icon;
        public TextMeshProUGUI castleName;
        public void Init(Castle castle)
        {
            _castle = castle;
            // The handler is removed when this item is destroyed.
            castle.OnCastleDestroy += OnCastleDestroy;
            icon.sprite = castle.buildingData.icon;
            castleName.text = castle.buildingData.buildingName.Translate();
        }

        public void OnCastleDestroy()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // _castle is null if Init was never called, and then there is nothing to unsubscribe.
            if (_castle != null)
                _castle.OnCastleDestroy -= OnCastleDestroy;
        }

        public void OpenCastle()
        {
            // Opening goes through BuildingsViewsManager with the castle that was stored in Init.
            BuildingsViewsManager.Instance.Open(_castle);
        }
    }
}
