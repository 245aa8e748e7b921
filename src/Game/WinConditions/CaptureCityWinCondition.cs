/*
 * Ends the game in a win for the new owner when the building on the same object passes to a player
 * who is neither AI nor neutral; the listener is registered in Awake.
 */
using Game.World.Buildings;
using UnityEngine;

namespace Game.WinConditions
{
    [RequireComponent(typeof(Building))]
    public class CaptureCityWinCondition : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Building>().BaseWorldObject.ownerChanged.AddListener(OwnerChanged);
        }

        private void OwnerChanged(World.Players.Player owner, World.Players.Player newOwner)
        {
            if (!newOwner.playerData.isAi && !newOwner.playerData.isNeutral)
            {
                MonoBehaviourSingleton<GameManager>.Instance.Win(newOwner);
            }
        }
    }
}
