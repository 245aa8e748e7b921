/*
 * Short-lived spell effect object that destroys itself once its animation clip's length has
 * passed. If Init gave it a spawn spell, Spawn triggers that spell's spawn once.
 */
using Prefabs.Spells.Scripts;
using Testowe.Spells.Scripts;
using UnityEngine;

namespace Testowe
{
    public class SpellEffectOnUnit : MonoBehaviour
    {
        [SerializeField] private AnimationClip animationClip;

        private bool spawned;
        private Spell _spell;

        private void Start()
        {
            // Lifetime equals the clip length, counted from the first frame.
            Destroy(gameObject, animationClip.length);
        }

        public void Init(Spell spell)
        {
            _spell = spell;
        }

        public void Spawn()
        {
            // Spells other than spawn spells make this a no-op.
            if (_spell is not SpawnSpell spell)
            {
                return;
            }

            // The flag keeps repeated calls on this instance from spawning twice.
            if (!spawned)
            {
                spell.Spawn();
                spawned = true;
            }
        }
    }
}
