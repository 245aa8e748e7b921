/*
 * Base for player lose rules: it keeps the player, and FixedUpdate calls Check on every physics
 * step. Init does nothing unless a subclass overrides it.
 */
using UnityEngine;

namespace Game.World.Players.LoseConditions
{
    public abstract class LoseCondition: MonoBehaviour
    {
        [SerializeField] protected Player player;

        public abstract void Check();

        public virtual void Init() {}

        private void FixedUpdate()
        {
            Check();
        }
    }
}
