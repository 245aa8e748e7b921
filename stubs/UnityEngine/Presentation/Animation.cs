// Stand-in for UnityEngine.Animator, RuntimeAnimatorController, AnimatorOverrideController, Motion and AnimationClip (Unity engine): parameters and clips held; nothing animates.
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
    /// An animation; only its length (seconds) matters here.
    /// </summary>
    public class AnimationClip : Motion
    {
        public float length { get; set; }
    }

    /// <summary>
    /// An animator controller: the clips it uses.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] _animationClips = new AnimationClip[0];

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

        private AnimationClip OriginalClip(string name)
        {
            return runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault(x => x != null && x.name == name);
        }
    }

    /// <summary>
    /// Takes the animator parameters (bools, floats, triggers) by hash; nothing animates, and no
    /// script reads them back.
    /// </summary>
    public class Animator : Behaviour
    {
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
        }
    }
}
