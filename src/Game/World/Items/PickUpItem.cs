/*
 * Base for map items a unit collects by clicking: a mouse-up on the object's Interactable calls
 * PickUp, which asks the subclass's OnPickUp to apply the effect to the unit. On success the item
 * is marked picked up, its Animator and SpriteRenderer are switched off, and the object is
 * deactivated and then destroyed. Deactivation triggers OnDisable, which shows the floating text
 * and fade-out visuals from the subclass's text and sprites. The pick-up sound plays from a
 * separate object, because the item itself is inactive by then. OnPickUpItem is raised last, with
 * the item and the unit.
 */
using System;
using Game.Pathfinding;
using Game.World.Indicators;
using Game.World.Players.Units;
using UnityEngine;
using UnityEngine.Events;


namespace Game.World.Items
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(BaseWorldObject))]
    [RequireComponent(typeof(Pathfinding.SingleNodeBlocker))]
    [RequireComponent(typeof(AudioSource))]
    public abstract class PickUpItem : MonoBehaviour
    {
        /// <summary>
        /// Set only after OnPickUp succeeds, so OnDisable shows the pick-up visuals only for real
        /// pick-ups and not for other deactivations.
        /// </summary>
        [HideInInspector] public bool pickedUp;
        [SerializeField] public FloatingText floatingTextPrefab;
        [SerializeField] public FadeOut fadeOutPrefab;
        protected BaseWorldObject baseWorldObject;
        [SerializeField] public PickUpItemEvent OnPickUpItem;

        /// <summary>
        /// Cleared on the first display so the floating text and fade-out appear only once, even if
        /// the object is disabled again.
        /// </summary>
        private bool _showDisappears = true;
        [System.Serializable]
        public class PickUpItemEvent: UnityEvent<PickUpItem, Unit>
        {
        
        }

        protected abstract string FloatingTextText { get; }
        protected abstract Sprite FloatingTextSprite { get; }
        protected abstract Sprite FadeOutSprite { get;  }
        public AudioClip pickAudioClip;
        public GameObject audioSourcePrefab;

        /// <summary>
        /// Looks up the component lazily, so callers can use it before Start has cached it.
        /// </summary>
        public BaseWorldObject BaseWorldObject
        {
            get
            {
                if (baseWorldObject == null)
                {
                    baseWorldObject = GetComponent<BaseWorldObject>();
                }

                return baseWorldObject;
            }
        }

        public Guid Id => BaseWorldObject.Id;

        public abstract bool OnPickUp(Unit unit);

        /// <summary>
        /// The node blocker stays off from Awake until Start turns it back on.
        /// </summary>
        protected virtual void Awake()
        {
            GetComponent<SingleNodeBlocker>().enabled = false;
        }

        /// <summary>
        /// PickUp below reads the cached field directly, so the component must be cached here
        /// before any pick-up runs.
        /// </summary>
        protected virtual void Start()
        {
            baseWorldObject = GetComponent<BaseWorldObject>();
            baseWorldObject.Interactable.mouseUp.AddListener(PickUp);
            GetComponent<SingleNodeBlocker>().enabled = true;
        }

        /// <summary>
        /// Mouse-up handler: it goes ahead only when the unit is in range and the unit's nav agent
        /// Action call returns true.
        /// </summary>
        protected void PickUp(Unit unit, bool isInRange)
        {
            if (isInRange && unit.turnBasedNavAgent.Action())PickUp(unit);
        }
        /// <summary>
        /// Returns false, with no effect, when there is no Interactable, the unit is out of range,
        /// or the subclass declines the pick-up.
        /// </summary>
        public bool PickUp(Unit unit)
        {
            if (baseWorldObject.Interactable != null && baseWorldObject.Interactable.IsInRange(unit))
            {
                if (OnPickUp(unit))
                {
                    pickedUp = true;
                    var animator = GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.enabled = false;
                    }

                    var srenderer = GetComponent<SpriteRenderer>();
                    if (srenderer != null)
                    {
                        srenderer.enabled = false;
                    }
                    // With a clip, destruction is delayed by the clip's length; without one, the
                    // object is destroyed at once.
                    if (pickAudioClip != null)
                    {
                        PlayPickUpAudio();
                        gameObject.SetActive(false);
                        Destroy(gameObject,pickAudioClip.length);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        Destroy(gameObject);
                    }
                    // Raised after the object is deactivated, so listeners see an item that is
                    // already inactive.
                    OnPickUpItem?.Invoke(this,unit);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Plays from its own object, since an inactive object's AudioSource does not play. That
        /// object is destroyed once the clip's length has passed.
        /// </summary>
        private void PlayPickUpAudio()
        {
            if (pickAudioClip != null)
            {
                AudioSource audioSource = null;
                if (audioSourcePrefab != null)
                {
                    audioSource = Instantiate(audioSourcePrefab).GetComponent<AudioSource>();
                }

                // Covers both a missing prefab and a prefab that has no AudioSource.
                if (audioSource == null)
                {
                    var gameObject = new GameObject();
                    audioSource = gameObject.AddComponent<AudioSource>();
                }

                audioSource.transform.position = transform.position;
                audioSource.PlayOneShot(pickAudioClip);
                Destroy(audioSource.gameObject,pickAudioClip.length);
            }
        }

        /// <summary>
        /// Runs when PickUp deactivates the object. Each prefab is optional, and each instance is
        /// placed at the item's position.
        /// </summary>
        private void OnDisable()
        {
            if (pickedUp && _showDisappears)
            {
                _showDisappears = false;
                if (floatingTextPrefab != null)
                {
                    Instantiate(floatingTextPrefab).Pop(transform.position,FloatingTextText,FloatingTextSprite);
                }

                if (fadeOutPrefab != null)
                {
                    Instantiate(fadeOutPrefab).Fade(transform.position,FadeOutSprite);
                }
            }
        }
    }
}
