/*
 * Asset that defines an artifact: its identity, display data, rarity, ground sprite, and separate
 * statistics for heroes and for creatures.
 */
using Game.World.GameObjectStatistics;
using UnityEngine;

namespace Game.World.Items.Artifacts
{
    public class ArtifactData : ScriptableObject
    {
        public int id;
        public Sprite icon;
        public string artifactName;
        public string description;
        public ArtifactType type;
        public Rarity rarity;
        public Sprite groundSprite;
        public Statistics heroStatistics;
        public Statistics creatureStatistics;

        /// <summary>
        /// By default artifacts do not stack: Stack does nothing and CanStack returns false.
        /// Subclasses may override both.
        /// </summary>
        public virtual void Stack(ArtifactData item)
        {
        }

        public virtual bool CanStack(ArtifactData item)
        {
            return false;
        }

        private string GetDescription()
        {
            return description;
        }
    }
}
