/*
 * Singleton holding the world modifiers; the list is null until something assigns it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.World.Modifiers.World
{
    public class WorldModifierContainer:MonoBehaviourSingleton<WorldModifierContainer>
    {
        public List<WorldModifier> WorldModifiers { get; set; }
    }
}
