namespace Game.World.Items.Artifacts
{
    /// <summary>
    /// Kind of artifact; Equipment maps each kind to the slots that take it.
    /// </summary>
    public enum ArtifactType
    {
        Weapon,
        Offhand,
        Equipment,
        Necklaces,
        Helmet,
        Armor,
        Belt,
        Special,
    }
}
