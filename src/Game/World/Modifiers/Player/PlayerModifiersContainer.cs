/*
 * Keeps the list of modifiers on a player. In Awake it takes the owner from a parent Player if
 * none is set and registers each child PlayerModifier. Each registered modifier gets a back
 * reference and is dropped from the list when it raises its destroy event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Game.World.Modifiers.Player
{
    public class PlayerModifiersContainer : MonoBehaviour
    {
        public Game.World.Players.Player owner;
        public List<PlayerModifier> modifiers;
        private void Awake()
        {
            if (owner == null)
            {
                owner = GetComponentInParent<Game.World.Players.Player>();
            }
            
            // This local shadows the field; Add still works on the field.
            var modifiers = GetComponentsInChildren<PlayerModifier>().ToList();
            foreach (var modifier in modifiers)
            {
                Add(modifier);
            }
        }

        public void Add(PlayerModifier playerModifier)
        {
            // Null and already listed objects, compared by game object instance id, are skipped.
            if (playerModifier == null ||
                modifiers.Any(x => x.gameObject.GetInstanceID() == playerModifier.gameObject.GetInstanceID())) return;
            playerModifier.playerModifiersContainer = this;
            playerModifier.playerModifierDestroy.AddListener(OnPlayerModifierDestroy);
            modifiers.Add(playerModifier);
        }

        void OnPlayerModifierDestroy(PlayerModifier playerModifier)
        {
            modifiers.Remove(playerModifier);
        }
    }
}
