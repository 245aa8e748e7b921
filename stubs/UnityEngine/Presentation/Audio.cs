// Stand-in for UnityEngine.AudioBehaviour, AudioSource and AudioClip (Unity engine): play state and settings in game time; no sound.
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// A sound asset; only its length (seconds) matters here. Blank clips have length 0.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>
    /// Base of the audio components.
    /// </summary>
    public class AudioBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Plays a clip in game time: playing from <see cref="Play"/> until <see cref="Stop"/>, <see cref="Pause"/>
    /// or, for a non-looping clip with a length, until that length has passed.
    /// </summary>
    public class AudioSource : AudioBehaviour
    {
        [SerializeField] private float _volume = 1f;
        private bool _playing;
        private float _startTime;
        private float _startedAt;

        [SerializeField] private AudioClip _clip;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => _outputAudioMixerGroup; set => _outputAudioMixerGroup = value; }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        /// <summary>The play position in seconds.</summary>
        public float time
        {
            get
            {
                if (!_playing)
                {
                    return _startTime;
                }
                float time = _startTime + (Time.time - _startedAt);
                return loop && clip != null && clip.length > 0f ? time % clip.length : time;
            }
            set
            {
                _startTime = value;
                _startedAt = Time.time;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && clip != null && clip.length > 0f && time >= clip.length)
                {
                    Stop();
                }
                return _playing;
            }
        }

        public void Play()
        {
            _playing = true;
            time = 0f;
        }

        public void Stop()
        {
            _playing = false;
            _startTime = 0f;
        }

        /// <summary>Fire-and-forget sound: changes no state.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
