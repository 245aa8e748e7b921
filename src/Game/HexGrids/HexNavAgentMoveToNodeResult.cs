/*
 * Holds whether a move request found a path to walk.
 */
namespace Game.HexGrids
{
    public class HexNavAgentMoveToNodeResult
    {
        public bool Succeeded { get; set; }
    }
}
