namespace Game.World.Quests.QuestTasks
{
    /// <summary>
    /// State of one quest task.
    /// </summary>
    public enum QuestTaskStatus
    {
        Locked,
        Active,
        Completed,
        Failed,
    }
}
