namespace Game.World.Quests
{
    /// <summary>
    /// State of a quest, from given to finished.
    /// </summary>
    public enum QuestStatus
    {
        New,
        Locked,
        Active,
        ReturnToQuestGiver,
        Completed,
        Failed,
    }
}
