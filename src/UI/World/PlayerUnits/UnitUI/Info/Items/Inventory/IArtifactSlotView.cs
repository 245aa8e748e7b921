using Game.World.Items.Artifacts;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Inventory
{
    /// <summary>
    /// A slot view holding an artifact and a count; slots move artifacts between each other
    /// through it.
    /// </summary>
    public interface IArtifactSlotView
    {
        ArtifactData Item { get; }
        int Count { get; }
        void Add(IArtifactSlotView other);
        void Remove();
        bool CanAdd(ArtifactData artifactData);
        bool CanSwap(ArtifactData artifactData);
    }
}
