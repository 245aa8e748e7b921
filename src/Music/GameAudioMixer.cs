/*
 * Keeps one InstanceAudioMixer as the active music player and pauses the previous one whenever
 * another becomes current. Play, Stop and Pause forward to the current mixer and do nothing when
 * none is set.
 */
using MEC;
using UnityEngine;

namespace Music
{
    public class GameAudioMixer : MonoBehaviourSingleton<GameAudioMixer>
    {
        private InstanceAudioMixer _currentInstanceAudioMixer;

        public void SetCurrent(InstanceAudioMixer instanceAudioMixer)
        {
            // Sameness is judged by GameObject instance id. Selecting the current mixer again only
            // resumes it if it is not already playing, and never pauses it.
            if (_currentInstanceAudioMixer != null && instanceAudioMixer != null &&
                _currentInstanceAudioMixer.gameObject.GetInstanceID() == instanceAudioMixer.gameObject.GetInstanceID())
            {
                if (!_currentInstanceAudioMixer.IsPlaying)
                {
                    Play();
                }

                return;
            }

            // Passing null pauses the old mixer and leaves none current, so the following Play
            // does nothing.
            if (_currentInstanceAudioMixer != null)
            {
                Pause();
            }

            _currentInstanceAudioMixer = instanceAudioMixer;
            Play();
        }

        public void Play()
        {
            if (_currentInstanceAudioMixer != null)
            {
                _currentInstanceAudioMixer.Play();
            }
        }

        public void Stop()
        {
            if (_currentInstanceAudioMixer != null)
            {
                _currentInstanceAudioMixer.Stop();
            }
        }

        public void Pause()
        {
            if (_currentInstanceAudioMixer != null)
            {
                _currentInstanceAudioMixer.Pause();
            }
        }
    }
}
