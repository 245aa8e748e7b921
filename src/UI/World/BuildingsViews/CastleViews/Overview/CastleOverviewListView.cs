/*
 * Lists every castle owned by the owner of the castle last opened in the castle view. Open creates
 * one item per castle and shows the list, and Close hides it and destroys the items.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using UnityEngine;

namespace UI.World.BuildingsViews.CastleViews.Overview
{
    public class CastleOverviewListView : MonoBehaviour
    {
        public RectTransform targetTransform;
        private List<CastleOverviewListViewItem> _viewCastleListItems;
        public CastleOverviewListViewItem prefab;
        private Castle _castle;

        private void Awake()
        {
            CastleView.Instance.OnCastleViewOpen += InstanceOnOnCastleViewOpen;
            gameObject.SetActive(false);
        }

        private void InstanceOnOnCastleViewOpen(Castle castleBuilding)
        {
            _castle = castleBuilding;
        }

        public void Open()
        {
            if (_castle == null)
            {
                return;
            }

            // The item list is created on the first Open.
            _viewCastleListItems ??= new List<CastleOverviewListViewItem>();

            // Items are appended to the list, and old ones are removed only by Close, so each Open
            // should follow a Close.
            foreach (var castle in _castle.owner.castles)
            {
                var item = Instantiate(prefab, targetTransform);
                item.Init(castle);
                _viewCastleListItems.Add(item);
            }

            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            Clear();
        }

        private void Clear()
        {
            if (_viewCastleListItems == null || _viewCastleListItems.Any() == false)
            {
                return;
            }

            foreach (var viewCastleListItem in _viewCastleListItems)
            {
                // An item may already have destroyed itself when its castle was destroyed, and
                // such an item compares equal to null here.
                if (viewCastleListItem != null) Destroy(viewCastleListItem.gameObject);
            }

            _viewCastleListItems.Clear();
        }
    }
}
