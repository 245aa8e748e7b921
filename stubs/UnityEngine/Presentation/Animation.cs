// Stand-in for UnityEngine.Animator, RuntimeAnimatorController, AnimatorOverrideController, Motion, AnimationClip and
// AnimationEvent (Unity engine): parameters and clips held; nothing animates, but an enabled animator plays its controller's
// default state and a trigger the clip the controller gives it, and the clip's animation events are sent to the scripts at
// their times.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of animation assets.
    /// </summary>
    public class Motion : Object
    {
    }

    /// <summary>
    /// A call a clip makes at its time (seconds): the named method of the scripts on the animator's object.
    /// </summary>
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    /// <summary>
    /// An animation: its length (seconds) and its events.
    /// </summary>
    public class AnimationClip : Motion
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    /// <summary>
    /// An animator controller: the clips it uses, and its state machine in its plainest form: the
    /// name of the clip each trigger plays, and of the clip its default state plays (none when null).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _animationClips = new AnimationClip[0];

        public Dictionary<string, string> triggers = new Dictionary<string, string>();
        public string defaultState;

        /// <summary>The clip a trigger (by hash) plays, or null.</summary>
        internal AnimationClip ClipFor(int trigger)
        {
            string name = Triggers.FirstOrDefault(x => Animator.StringToHash(x.Key) == trigger).Value;
            return name == null ? null : Clip(name);
        }

        /// <summary>The clip the default state plays, or null.</summary>
        internal AnimationClip DefaultClip => DefaultState == null ? null : Clip(DefaultState);

        internal virtual Dictionary<string, string> Triggers => triggers;

        internal virtual string DefaultState => defaultState;

        internal virtual AnimationClip Clip(string name) => animationClips.FirstOrDefault(x => x != null && x.name == name);

        public virtual AnimationClip[] animationClips
        {
            get => _animationClips;
            set => _animationClips = value ?? new AnimationClip[0];
        }
    }

    /// <summary>
    /// A controller that swaps clips of another one by name; an unset name gives the original clip.
    /// </summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;

        public RuntimeAnimatorController runtimeAnimatorController { get => _runtimeAnimatorController; set => _runtimeAnimatorController = value; }

        public AnimationClip this[string name]
        {
            get => _overrides.TryGetValue(name, out AnimationClip clip) ? clip : OriginalClip(name);
            set => _overrides[name] = value;
        }

        /// <summary>The original's clips with the overrides put in their places.</summary>
        public override AnimationClip[] animationClips => runtimeAnimatorController == null
            ? _overrides.Values.ToArray()
            : runtimeAnimatorController.animationClips.Select(x => x != null && _overrides.TryGetValue(x.name, out AnimationClip clip) ? clip : x).ToArray();

        /// <summary>The original's state machine.</summary>
        internal override Dictionary<string, string> Triggers => runtimeAnimatorController == null ? triggers : runtimeAnimatorController.Triggers;

        internal override string DefaultState => runtimeAnimatorController == null ? defaultState : runtimeAnimatorController.DefaultState;

        internal override AnimationClip Clip(string name) => this[name];

        private AnimationClip OriginalClip(string name)
        {
            return runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault(x => x != null && x.name == name);
        }
    }

    /// <summary>
    /// Takes the animator parameters (bools, floats) by hash; nothing animates, and no script reads
    /// them back. Being enabled plays the controller's default state, a trigger the clip the controller
    /// gives it: each frame, after Update and the coroutines, the clip advances by the frame's time
    /// times speed, and each event it passes is sent to the scripts on this object.
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly List<Animator> Playing = new List<Animator>();

        private AnimationClip _clip;
        private float _time;

        static Animator()
        {
            EngineLoop.Updated += Step;
            EngineLoop.Resetting += Playing.Clear;
        }

        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;

        public RuntimeAnimatorController runtimeAnimatorController { get => _runtimeAnimatorController; set => _runtimeAnimatorController = value; }
        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of a parameter or state name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetBool(int id, bool value)
        {
        }

        public void SetFloat(int id, float value)
        {
        }

        public void SetTrigger(int id)
        {
            Play(runtimeAnimatorController == null ? null : runtimeAnimatorController.ClipFor(id));
        }

        private void OnEnable()
        {
            Play(runtimeAnimatorController == null ? null : runtimeAnimatorController.DefaultClip);
        }

        private void Play(AnimationClip clip)
        {
            if (clip == null)
            {
                return;
            }
            _clip = clip;
            _time = 0f;
            if (!Playing.Contains(this))
            {
                Playing.Add(this);
            }
        }

        private static void Step()
        {
            foreach (Animator animator in Playing.ToArray())
            {
                animator.Advance();
            }
        }

        /// <summary>Sends the events between the last frame's clip time and this one's; an inactive
        /// animator stops its clip.</summary>
        private void Advance()
        {
            if (!isActiveAndEnabled)
            {
                Playing.Remove(this);
                return;
            }
            float from = _time;
            _time += Time.deltaTime * speed;
            bool ended = _time >= _clip.length;
            foreach (AnimationEvent animationEvent in _clip.events)
            {
                if (animationEvent.time >= from && (animationEvent.time < _time || ended))
                {
                    foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
                    {
                        Messages.Call(behaviour, animationEvent.functionName);
                    }
                }
            }
            if (ended)
            {
                Playing.Remove(this);
            }
        }
    }
}
