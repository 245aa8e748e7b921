/*
 * A list-backed stack of open views, with the last pushed view on top. Pop on an empty stack
 * returns null instead of throwing, Remove drops a view from any depth, and IsTop compares the top
 * entry by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace UI.Menu
{
    public class TmpStack
    {
        private List<IBaseView> _items = new List<IBaseView>();

        /// <summary>
        /// Recreates the list if it is ever null, so callers never see a null list.
        /// </summary>
        private List<IBaseView> Items => _items ?? (_items = new List<IBaseView>());

        public void Push(IBaseView item)
        {
            Items.Add(item);
        }

        public IBaseView Pop()
        {
            if (Items.Count > 0)
            {
                var topObject = Items[Items.Count - 1];
                Items.RemoveAt(Items.Count - 1);
                return topObject;
            }
            else
            {
                return null;
            }
        }

        public void Remove(IBaseView baseView)
        {
            if (Items.Count > 0)
            {
                // List.Remove drops only the first occurrence, starting from the bottom, if a view
                // was pushed twice.
                Items.Remove(baseView);
            }
        }

        public bool Any()
        {
            return Items.Any();
        }

        public bool IsTop(IBaseView baseView)
        {
            return Items.Count > 0 && Items.Last() == baseView;
        }
    }
}
