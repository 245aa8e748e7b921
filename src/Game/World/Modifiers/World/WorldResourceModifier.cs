/*
 * World modifier that adds a resource type and a percentage.
 */
using Game.World.Items.Resources;

namespace Game.World.Modifiers.World
{
    public class WorldResourceModifier : WorldModifier
    {
        public ResourceType resourceType;
        public float percentage;
    }
}
