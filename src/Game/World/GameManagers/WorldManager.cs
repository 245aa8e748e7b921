/*
 * Singleton for the world map that owns its camera, minimap camera, map canvas, unit handler and
 * audio. Awake looks these up by scene object name. OnEnable switches them on and makes the world
 * camera current, and OnDisable switches them off and stops the active unit's movement, so
 * enabling or disabling this component toggles the whole world view. It also exposes the fog of
 * war, the list of taken castle names and lookups of Ground tile parameters.
 */
using UnityEngine;
using UnityEngine.Serialization;
using FoW;
using CreativeSpore.SuperTilemapEditor;
using Game.World.Players;
using Game.World.Players.Units;
using Music;
using System.Collections.Generic;
using Utils;

namespace Game.World.GameManagers
{
    [RequireComponent(typeof(InstanceAudioMixer))]
    [RequireComponent(typeof(PlayerUnitHandler))]
    public class WorldManager : MonoBehaviourSingleton<WorldManager>
    {

        [HideInInspector]
        private Camera _worldCamera;
        private FogOfWarLegacy _fogOfWarLegacy;
        [HideInInspector]
        public Camera miniMapCamera;
        [HideInInspector]
        public PlayerUnitHandler playerUnitHandler;
        /// <summary>
        /// Resolved on each read through TurnManager's current player; null when there is none.
        /// </summary>
        public static Unit ActiveUnit
        {
            get
            {
                Player cplayer = TurnManager.Instance.GetCurrentPlayer();
                if (cplayer == null)
                    return null;
                return cplayer.ActiveUnit;
            }
        }
        [HideInInspector]
        public Canvas gui;
        
        public FogOfWarLegacy FogOfWarLegacy
        {
            get
            {
                if(_fogOfWarLegacy == null)
                {
                    _fogOfWarLegacy = ObjectFinder.FindObjectInScene("WorldCamera").GetComponent<FogOfWarLegacy>();// on recupere le component de Fog Of War
                }
                return _fogOfWarLegacy;
            }
        }

        public Camera WorldCamera
        {
            get
            {
                if (_worldCamera == null)
                {
                    _worldCamera = ObjectFinder.FindObjectInScene("WorldCamera").GetComponent<Camera>();// on recupere la camera du monde
                }
                return _worldCamera;
            }
        }

        InstanceAudioMixer _instanceAudioMixer;

        protected override void Awake()
        {
            base.Awake();
            // Awake replaces the list, dropping anything set by the field initializer or by
            // serialization.
            castleNamesTaken = new List<string>();

            _worldCamera = ObjectFinder.FindObjectInScene("WorldCamera").GetComponent<Camera>();
            miniMapCamera = ObjectFinder.FindObjectInScene("MiniMapCamera").GetComponent<Camera>();
            gui = ObjectFinder.FindObjectInScene("MapCanvas").GetComponent<Canvas>();
            playerUnitHandler = GetComponent<PlayerUnitHandler>();
            _instanceAudioMixer = GetComponent<InstanceAudioMixer>();
        }

        public void PlayAudio()
        {
            // Switches the global mixer to this instance only when it is not already playing.
            if (_instanceAudioMixer != null && !_instanceAudioMixer.IsPlaying)
                GameAudioMixer.Instance.SetCurrent(_instanceAudioMixer);
        }

        public void StopAudio()
        {
            if (_instanceAudioMixer != null)
                _instanceAudioMixer.Stop();
        }
        
        /// <summary>
        /// Uses the references set in Awake, which Unity calls before OnEnable on the same object.
        /// </summary>
        private void OnEnable()
        {
            GameAudioMixer.Instance.SetCurrent(_instanceAudioMixer);

            _worldCamera.gameObject.SetActive(true);
            miniMapCamera.gameObject.SetActive(true);
            gui.gameObject.SetActive(true);

            Camera.SetupCurrent(_worldCamera);
            GameManager.Instance.CurrentCamera = _worldCamera;
            playerUnitHandler.enabled = true;
        }

        private void OnDisable()
        {
            // These checks use Unity's overloaded null test, which is also true for objects
            // already destroyed, as can happen during scene teardown.
            if (_worldCamera != null && _worldCamera.gameObject != null)
            {
                _worldCamera.gameObject.SetActive(false);
            }
            if(miniMapCamera != null && miniMapCamera.gameObject != null)
            {
                miniMapCamera.gameObject.SetActive(false);
            }
            if(gui != null && gui.gameObject != null)
            {
                gui.gameObject.SetActive(false);
            }
            playerUnitHandler.enabled = false;
            if(ActiveUnit != null)
            {
                ActiveUnit.turnBasedNavAgent.Stop();
            }
        }
        [HideInInspector]
        public List<string> castleNamesTaken = new List<string>();

        [SerializeField] private TilemapGroup tilemapGroup = null;
        /// <summary>
        /// Reads a named property from the tile under a world position on the Ground tilemap, after
        /// converting the position into that tilemap's local space. It returns default(T) with a
        /// warning when the group or the Ground layer is missing. default(T) is also passed as the
        /// fallback value. Each call logs the local position.
        /// </summary>
        public T GetGroundTileParam<T>(string propertyName, Vector3 position)
        {
            if (tilemapGroup == null)
            {
                Debug.LogWarning("tilemapGroup is not set");
                return default(T);
            }

            STETilemap tilemap = tilemapGroup["Ground"];
            if (tilemap == null)
            {
                Debug.LogWarning("tilemap Ground is not found");
                return default(T);
            }
            Vector3 localPos = tilemap.transform.InverseTransformPoint(position);
            Debug.Log(string.Format("Take pos {0}", localPos));
            return tilemap.GetTileParameter(localPos, propertyName, default(T));
        }
    }
}
