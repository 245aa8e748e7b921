/*
 * Destroys target after delay seconds, then removes its own GameObject 0.05 seconds later.
 */
using UnityEngine;

namespace Game.Actions
{
    public class Destroy : MonoBehaviour
    {
        public float delay;
        public GameObject target;

        private void Start()
        {
            Destroy(target, delay);
            Destroy(gameObject, delay + .05f);
        }
    }
}
