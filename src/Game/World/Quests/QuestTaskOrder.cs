namespace Game.World.Quests
{
    /// <summary>
    /// Order in which a quest's tasks are done; no values are named in code.
    /// </summary>
    public enum QuestTaskOrder
    {
    }
}
