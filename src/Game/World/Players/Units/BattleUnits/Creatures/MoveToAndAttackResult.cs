/*
 * Shared holder for the progress of a creature's move-and-attack coroutine.
 */
namespace Game.World.Players.Units.BattleUnits.Creatures
{
    public class MoveToAndAttackResult
    {
        public MoveToAndAttackResultEnum Result { get; set; }
    }
}
