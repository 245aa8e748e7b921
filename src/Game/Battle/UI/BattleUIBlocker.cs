/*
 * Declares an empty scene singleton with no behaviour of its own.
 */
using Utils;

namespace Game.Battle.UI
{
    public class BattleUIBlocker : MonoBehaviourSingleton<BattleUIBlocker>
    {
    }
}
