/*
 * Shows a sprite at a position, fades its alpha linearly to zero over duration seconds, then
 * destroys its own GameObject. Fade must be called to start the effect. The fade runs as an MEC
 * coroutine that yields once per frame.
 */
using UnityEngine;

namespace Game.World.Indicators
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FadeOut : MonoBehaviour
    {
        [SerializeField] private float duration;
        
        private float startTime;
        private SpriteRenderer sr;
        
        public void Fade(Vector3 position, Sprite sprite)
        {
            // A null sprite ends the effect at once by destroying the object.
            if (sprite == null)
            {
                Destroy(gameObject);
                return;
            }
            sr = GetComponent<SpriteRenderer>();
            sr.sprite = sprite;
            
            startTime = Time.time;
            transform.position = position;
            MEC.Timing.RunCoroutine(_Fade());
        }

        private System.Collections.Generic.IEnumerator<float> _Fade()
        {
            var timePassed = 0f;
            while (timePassed <= duration)
            {
                timePassed = Time.time - startTime;
                // Alpha is 1 minus the elapsed fraction of duration, so 0.5 s into a 2 s fade
                // gives 0.75.
                sr.color = new Color(1, 1, 1, 1 - (timePassed / duration) );
                yield return MEC.Timing.WaitForOneFrame;
            }
            Destroy(gameObject);
        }
    }
}
