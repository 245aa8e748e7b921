/*
 * Lose rule: at each day end with no castles, the player loses at once if they also have no units.
 * Otherwise the day is counted, and the player loses once turnsToDefeat days without castles have
 * passed in a row. Owning any castle resets the count.
 */
using System.Linq;
using Game.World.GameManagers;using Game.World.Buildings.Castles;using UnityEngine;

namespace Game.World.Players.LoseConditions
{
    public class CastleLostLoseCondition: LoseCondition
    {
        [SerializeField] private int turnsToDefeat = 7;
        private int turnsPassed = 0;
        /// <summary>
        /// Serialized flag that limits the day-end subscription to a single time.
        /// </summary>
        [SerializeField,HideInInspector] private bool initiated;
        
        private void Awake()
        {
            if (player == null)
            {
                player = GetComponentInParent<Player>();
            }

            if (!initiated)
            {
                initiated = true;
                turnsPassed= 0;
                MonoBehaviourSingleton<TurnManager>.Instance.OnDayEnd += InstanceOnOnDayEnd;
            }
        }

        private void InstanceOnOnDayEnd()
        {
            if (!player.castles.Any())
            {
                if(!player.HasUnits)player.Lost();
                turnsPassed++;
                // With the default of 7, the seventh day end in a row without castles calls Lost.
                if (turnsPassed >= turnsToDefeat)
                {
                    player.Lost();
                }
            }
            else
            {
                turnsPassed = 0;
            }
        }


        /// <summary>
        /// Empty, so the base FixedUpdate call does nothing here.
        /// </summary>
        public override void Check()
        {
            
        }
    }
}
