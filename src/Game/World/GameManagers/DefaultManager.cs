/*
 * Activates the scene's "DefaultCamera" and this object's audio mixer whenever the singleton
 * component is enabled, and hides the camera when it is disabled. The camera is looked up lazily
 * and cached. The mixer is fetched in Awake, which Unity runs before the first OnEnable.
 */
using Utils;
using UnityEngine;

namespace Game.World.GameManagers
{
    public class DefaultManager : MonoBehaviourSingleton<DefaultManager>
    {
        private Camera _defaultCamera;
        private Music.InstanceAudioMixer _instanceAudioMixer;

        
        /// <summary>
        /// Searches the scene on first access, and again whenever the cached reference compares
        /// equal to null, such as after the camera object is destroyed.
        /// </summary>
        public Camera DefaultCamera
        {
            get
            {
                if (_defaultCamera == null)
                {
                    _defaultCamera = ObjectFinder.FindObjectInScene("DefaultCamera").GetComponent<Camera>();
                }

                return _defaultCamera;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _instanceAudioMixer = GetComponent<Music.InstanceAudioMixer>();
        }

        private void OnEnable()
        {
            Music.GameAudioMixer.Instance.SetCurrent(_instanceAudioMixer);
            DefaultCamera.gameObject.SetActive(true);
            Camera.SetupCurrent(DefaultCamera);
            GameManager.Instance.CurrentCamera = DefaultCamera;
        }

        private void OnDisable()
        {
            if ((DefaultCamera != null) && (DefaultCamera.gameObject != null))
            {
                DefaultCamera.gameObject.SetActive(false);
            }
        }
    }
}
