namespace TauntMessages
{
    /// <summary>
    /// Battle moment a taunt message is shown at.
    /// </summary>
    public enum TauntMessageEvent
    {
        Attack,
        Defend,
    }
}
