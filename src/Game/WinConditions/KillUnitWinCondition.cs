/*
 * Calls GameManager's parameterless Win when the unit on the same object dies, subscribing to its
 * death event in Awake.
 */
using Game.World.Players.Units;
using UnityEngine;

namespace Game.WinConditions
{
    [RequireComponent(typeof(Unit))]
    public class KillUnitWinCondition : MonoBehaviour
    {
        private void Awake()
        {
           GetComponent<Unit>().OnDeath += UnitOnOnDeath;
        }

        private void UnitOnOnDeath(Unit unit)
        {
            MonoBehaviourSingleton<GameManager>.Instance.Win();
        }
    }
}
