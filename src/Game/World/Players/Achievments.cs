namespace Game.World.Players
{
    /// <summary>
    /// Steam achievement ids; the name is the id sent to Steam.
    /// </summary>
    public enum Achievments
    {
        ACHIEVEMENT_1,
        ACHIEVEMENT_2,
        ACHIEVEMENT_3,
        ACHIEVEMENT_4,
        ACHIEVEMENT_5,
        ACHIEVEMENT_6,
        ACHIEVEMENT_7,
        ACHIEVEMENT_8,
        ACHIEVEMENT_9,
        ACHIEVEMENT_10,
        ACHIEVEMENT_11,
        ACHIEVEMENT_12,
        ACHIEVEMENT_13,
        ACHIEVEMENT_14,
        ACHIEVEMENT_15,
        ACHIEVEMENT_16,
    }
}
