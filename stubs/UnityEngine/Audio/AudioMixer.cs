// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): exposed parameters kept by name; no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>
    /// A mixer whose exposed float parameters are set and read by name.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        /// <summary>Stores the value; every name counts as exposed, so it always succeeds.</summary>
        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }
    }

    /// <summary>
    /// A group of a mixer that audio sources send to.
    /// </summary>
    public class AudioMixerGroup : Object
    {
    }
}
