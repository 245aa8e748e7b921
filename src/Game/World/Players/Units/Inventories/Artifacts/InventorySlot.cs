using System;
using Game.World.Items.Artifacts;

namespace Game.World.Players.Units.Inventories.Artifacts
{
    /// <summary>
    /// One inventory cell: the artifact in it (null when empty) and how many are stacked. A struct,
    /// so a fresh slots array holds empty slots and views edit a slot in place through ref.
    /// </summary>
    [Serializable]
    public struct InventorySlot
    {
        public ArtifactData item;
        public int itemCount;
    }
}
