/*
 * Plays background music for a scene object through two containers, master and extra, each driving
 * an AudioSource from FixedUpdate. A container can first play a one-off start clip on a temporary
 * AudioSource. It then picks one random non-empty MusicQueue, plays its clips one after another
 * with a delay between tracks, and fades each new track up to full volume. Pause remembers the
 * playback position and any remaining delay so the next Play resumes where it left off, while Stop
 * discards the current clip. No track starts until Play has run the start sequence and set the
 * container's playing flag.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

namespace Music
{
    public class InstanceAudioMixer : MonoBehaviour
    {
        public InstanceAudioMixerContainer master = new();
        public InstanceAudioMixerContainer extra = new();
        /// <summary>
        /// Guards Play so repeated calls don't start extra start-sequence coroutines; not
        /// serialized, and reset to false in Start.
        /// </summary>
        [System.NonSerialized] public bool IsPlaying;

        /// <summary>
        /// Only the master container receives the queues and delay; extra keeps its inspector
        /// values.
        /// </summary>
        public void Init(List<MusicQueue> setMusicQueues, float setDelayBetweenTracks)
        {
            master.Init(setMusicQueues, setDelayBetweenTracks);
        }

        void Start()
        {
            IsPlaying = false;

            master?.OnStart();
            extra?.OnStart();
        }

        void FixedUpdate()
        {
            master?.OnUpdate();
            extra?.OnUpdate();
        }

        public void Play()
        {
            if (!IsPlaying)
            {
                IsPlaying = true;
                master?.Play();
                extra?.Play();
            }
        }

        public void Pause()
        {
            IsPlaying = false;
            master?.Pause();
            extra?.Pause();
        }

        public void Stop()
        {
            IsPlaying = false;
            master?.Stop();
            extra?.Stop();
        }

        /// <summary>
        /// Both containers end up sharing the same AudioSource; a null source leaves them
        /// unchanged.
        /// </summary>
        public void SetAudioSource(AudioSource audioSource)
        {
            if (audioSource != null)
            {
                if (master != null)
                {
                    master.audioSource = audioSource;
                }

                if (extra != null)
                {
                    extra.audioSource = audioSource;
                }
            }
        }
    }

    [System.Serializable]
    public class InstanceAudioMixerContainer
    {
        [SerializeField] private float delayBetweenTracks = 1f;
        /// <summary>
        /// Volume gained per second while a track fades in; e.g. 0.1 takes ten seconds to rise from
        /// 0 to 1.
        /// </summary>
        [SerializeField] private float fadeInStartVolumeTransition = 0.1f;

        /// <summary>
        /// Volume each track starts at before the fade.
        /// </summary>
        [SerializeField] private float fadeInStartVolume;
        private readonly Queue<AudioClip> _audioClipsQueue = new();
        private bool _isPaused;
        private bool _isPlaying;

        [SerializeField] private List<MusicQueue> musicQueues;

        [SerializeField] private AudioClip startClip;
        public GameObject startAudioSourcePrefab;

        public AudioSource audioSource;
        private GameObject _audioSourceStartGameObject;

        private CoroutineHandle _coroutineHandle;

        private AudioClip currentClip;

        /// <summary>
        /// Remaining wait before the next track, captured by Pause and reapplied while paused.
        /// </summary>
        private float _delayLeft;
        /// <summary>
        /// Position within currentClip, saved by Pause for resuming.
        /// </summary>
        private float _pauseTime;
        /// <summary>
        /// Time.time at which the next track may start.
        /// </summary>
        private float _startTrack;
        /// <summary>
        /// True while a started track is expected to end; when the source then goes quiet, the
        /// track counts as finished and the between-track delay begins.
        /// </summary>
        private bool waitForNextTrack;

        public void OnStart()
        {
            if (audioSource != null)
            {
                audioSource.loop = false;
                audioSource.playOnAwake = false;
            }
        }

        public void Init(List<MusicQueue> setMusicQueues, float setDelayBetweenTracks)
        {
            musicQueues = setMusicQueues;
            delayBetweenTracks = setDelayBetweenTracks;
        }

        public void OnUpdate()
        {
            if (audioSource == null || !_isPlaying)
            {
                // While paused in the gap between tracks, _startTrack is pushed forward every step
                // so the remaining delay is kept rather than used up; e.g. 0.4 s left at pause
                // still leaves 0.4 s after resuming.
                if (_isPaused && _delayLeft > 0)
                {
                    _startTrack = Time.time + _delayLeft;
                }

                return;
            }

            if (audioSource.isPlaying)
            {
                if (audioSource.volume < 1f)
                {
                    // Uses the fixed step because OnUpdate is driven from FixedUpdate.
                    var volume = audioSource.volume + fadeInStartVolumeTransition * Time.fixedDeltaTime;
                    if (volume > 1f)
                    {
                        volume = 1f;
                    }

                    audioSource.volume = volume;
                }
            }
            else
            {
                // Resume after Pause: the remembered clip restarts at the saved position. Pause
                // emptied the source, so it is not playing here.
                if (_isPaused && currentClip != null && !audioSource.isPlaying)
                {
                    PlayAudio(currentClip);
                    audioSource.time = _pauseTime;
                    _startTrack = Time.time;
                    waitForNextTrack = true;
                    _isPaused = false;
                    return;
                }

                // A track that was playing has ended, so the next one is scheduled
                // delayBetweenTracks seconds from now.
                if (!audioSource.isPlaying && waitForNextTrack)
                {
                    currentClip = null;
                    _startTrack = Time.time + delayBetweenTracks;
                    waitForNextTrack = false;
                }

                if (Time.time < _startTrack)
                {
                    return;
                }

                var clip = GetClip();

                // No queue has clips; the check repeats on every later step.
                if (clip == null)
                {
                    return;
                }

                PlayAudio(clip);
            }
        }

        private void PlayAudio(AudioClip audioClip)
        {
            audioSource.clip = audioClip;
            // Starts quiet so the fade branch in OnUpdate can raise it.
            audioSource.volume = fadeInStartVolume;
            audioSource.time = 0;
            audioSource.Play();
            audioSource.time = 0;
            // Clearing _isPaused keeps the resume branch from replaying this clip.
            waitForNextTrack = true;
            currentClip = audioClip;
            _isPaused = false;
        }

        public void Play()
        {
            if (audioSource == null)
            {
                return;
            }

            // Tracks only begin once the coroutine finishes and sets _isPlaying; until then
            // OnUpdate returns early.
            _coroutineHandle = Timing.RunCoroutine(_PlayStart());
        }

        private IEnumerator<float> _PlayStart()
        {
            // The start clip runs only while no temporary start object exists. DestroyStart clears
            // that reference once the clip finishes, so each later Play repeats the start clip.
            if (startClip != null && _audioSourceStartGameObject == null)
            {
                AudioSource audioSourceStart = null;

                if (startAudioSourcePrefab != null)
                {
                    _audioSourceStartGameObject = Object.Instantiate(startAudioSourcePrefab);
                    audioSourceStart = _audioSourceStartGameObject.GetComponent<AudioSource>();

                    if (audioSource != null)
                    {
                        _audioSourceStartGameObject.transform.parent = audioSource.transform.parent;
                    }
                }
                else
                {
                    // Without a prefab, the temporary source also takes the main source's mixer
                    // group; in both branches it shares the main source's parent.
                    _audioSourceStartGameObject = new GameObject("startAudio");
                    audioSourceStart = _audioSourceStartGameObject.AddComponent<AudioSource>();

                    if (audioSource != null)
                    {
                        _audioSourceStartGameObject.transform.parent = audioSource.transform.parent;
                        audioSourceStart.outputAudioMixerGroup = audioSource.outputAudioMixerGroup;
                    }
                }

                audioSourceStart.PlayOneShot(startClip);

                // Waits a fixed 0.3 s before polling isPlaying, then until the one-shot finishes,
                // then one frame before destroying it.
                yield return Timing.WaitForSeconds(0.3f);
                yield return Timing.WaitUntilTrue(() => !audioSourceStart.isPlaying);
                yield return Timing.WaitForOneFrame;
                
                DestroyStart();

                yield return Timing.WaitForSeconds(delayBetweenTracks);
            }

            // A leftover flag from a track that Stop cut short would otherwise count as a finished
            // track and delay the next start; clearing it and zeroing _startTrack lets the next
            // step begin a track at once.
            if (waitForNextTrack)
            {
                waitForNextTrack = false;
                _startTrack = 0;
            }

            _isPlaying = true;
        }

        public void Pause()
        {
            DestroyStart();

            if (audioSource == null)
            {
                return;
            }

            // Position and remaining delay are saved before the source is cleared; _delayLeft is
            // negative when no gap was pending, which OnUpdate ignores.
            _pauseTime = audioSource.time;
            audioSource.Stop();
            _isPaused = true;
            _isPlaying = false;
            _delayLeft = _startTrack - Time.time;
            audioSource.clip = null;
            // Killing the coroutine means a Pause during the start sequence leaves _isPlaying
            // false until the next Play.
            Timing.KillCoroutines(_coroutineHandle);
        }

        public void Stop()
        {
            DestroyStart();
            
            if (audioSource == null)
            {
                return;
            }

            audioSource.Stop();
            audioSource.clip = null;
            _isPaused = false;
            _isPlaying = false;
            // Forgetting currentClip makes the next Play start a fresh track instead of resuming.
            currentClip = null;
            Timing.KillCoroutines(_coroutineHandle);
        }

        private void DestroyStart()
        {
            if (_audioSourceStartGameObject != null)
            {
                Object.Destroy(_audioSourceStartGameObject.gameObject);
                _audioSourceStartGameObject = null;
            }
        }

        private AudioClip GetClip()
        {
            if (_audioClipsQueue.Count == 0)
            {
                RefreshQueue();
            }

            // Returns null only when no queue has audio.
            return _audioClipsQueue.Count != 0 ? _audioClipsQueue.Dequeue() : null;
        }

        private void RefreshQueue()
        {
            _audioClipsQueue.Clear();

            // Ordering by fresh Guids shuffles the qualifying queues, so one of them is chosen at
            // random each time the clip queue runs dry, and all its clips are queued.
            var list = musicQueues?.Where(x => x != null && x.HasAudio).OrderBy(x => System.Guid.NewGuid()).FirstOrDefault()?.GetAudioClips();

            if (list == null)
            {
                return;
            }

            foreach (var audioClip in list)
            {
                _audioClipsQueue.Enqueue(audioClip);
            }
        }
    }

    [System.Serializable]
    public class MusicQueue
    {
        [SerializeField] private bool randomize;
        [SerializeField] private List<AudioClip> audioClips;

        /// <summary>
        /// True only when the list exists and holds at least one clip.
        /// </summary>
        public bool HasAudio => audioClips != null && audioClips.Any();

        public List<AudioClip> GetAudioClips()
        {
            // Randomized queues give a newly shuffled copy on each call; otherwise the stored list
            // itself is returned.
            return randomize ? audioClips.OrderBy(x => System.Guid.NewGuid()).ToList() : audioClips;
        }
    }
}
