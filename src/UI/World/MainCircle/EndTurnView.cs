/*
 * Ends the current human player's turn and spins an image for rotationTime seconds as feedback,
 * ignoring further presses until the spin ends. The spin runs as an MEC coroutine through Timing
 * and resets both the rotation and the flag when it finishes.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.MainCircle
{
    public class EndTurnView : MonoBehaviour
    {
        public Image imageToRotate;
        public float rotationTime = 1.0f;
        public float rotationSpeed = 0.5f;

        /// <summary>
        /// Cleared when a turn is ended and set again only at the end of the coroutine.
        /// </summary>
        private bool canEndTurn = true;

        public void EndTurn()
        {
            if(!canEndTurn)
            {
                return;
            }

            var player = TurnManager.Instance.GetCurrentPlayer();

            // With no current player, or an AI player, the press is ignored.
            if (player == null || player.playerData.isAi)
            {
                return;
            }
            
            canEndTurn = false;
            TurnManager.Instance.EndTurn();

            Timing.RunCoroutine(_EndTurn());
        }

        private IEnumerator<float> _EndTurn()
        {   
            var time = 0.0f;

            while (time < rotationTime)
            {
                time += Time.deltaTime;
                // The angle per second is 360 / rotationSpeed; the default 0.5 gives 720 degrees a
                // second, so the default 1-second spin makes two full turns about negative z.
                imageToRotate.transform.Rotate(0, 0, -(Time.deltaTime * (360 / rotationSpeed)));
                yield return Timing.WaitForOneFrame;
            }

            // Snaps back to the identity rotation wherever the last frame left the image.
            imageToRotate.transform.rotation = Quaternion.identity;
            canEndTurn = true;
        }
    }
}
