namespace Game.World.GameManagers
{
    /// <summary>
    /// Calendar boundary a game event fires on; None fires on none.
    /// </summary>
    public enum CalendarEventType
    {
        None,
        DayEnd,
        WeekEnd,
        MonthEnd,
    }
}
