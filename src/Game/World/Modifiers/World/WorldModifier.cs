/*
 * Holds the name, description, icon and duration of a world modifier.
 */
using UI.ToolTips;
using UnityEngine;

namespace Game.World.Modifiers.World
{
    public class WorldModifier : MonoBehaviour
    {
        public string modifierName;
        public string description;
        public Sprite icon;
        public int duration;

        protected virtual void Start()
        {
            var turnManager = duration;
        }
    }
}
