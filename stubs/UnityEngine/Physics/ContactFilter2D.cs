// Stand-in for UnityEngine.ContactFilter2D (Unity engine): filters overlap results by trigger and layer.
namespace UnityEngine
{
    /// <summary>A default filter leaves out trigger colliders and accepts every layer, as Unity's does.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        internal bool Accepts(Collider2D collider)
        {
            return (useTriggers || !collider.isTrigger) && (!useLayerMask || (layerMask.value & (1 << collider.gameObject.layer)) != 0);
        }
    }
}
