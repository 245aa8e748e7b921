/*
 * A MonoBehaviour whose 2D trigger-enter handler does nothing with the colliding object.
 */
using UnityEngine;
namespace Game.World.Players.Units.PathFinders
{
    public class MovementIndicator : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other) { }
    }
}
