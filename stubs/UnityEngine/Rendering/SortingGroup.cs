// Stand-in for UnityEngine.Rendering.SortingGroup (Unity engine): sorting values held; nothing is drawn.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Sorts a hierarchy of renderers as one.
    /// </summary>
    public class SortingGroup : Behaviour
    {
        [SerializeField] private int _sortingOrder;

        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
    }
}
