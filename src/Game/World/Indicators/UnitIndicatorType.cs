namespace Game.World.Indicators
{
    /// <summary>
    /// Which units show an indicator. The options dropdown lists the names in this order and casts
    /// its index straight to the value.
    /// </summary>
    public enum UnitIndicatorType
    {
        Active,
        Units,
        None,
    }
}
