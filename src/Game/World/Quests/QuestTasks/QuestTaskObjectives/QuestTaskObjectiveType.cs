namespace Game.World.Quests.QuestTasks.QuestTaskObjectives
{
    /// <summary>
    /// Kind of quest objective; saves store it to rebuild the objective.
    /// </summary>
    public enum QuestTaskObjectiveType
    {
        CaptureBuilding,
        CollectItem,
        KillUnit,
    }
}
