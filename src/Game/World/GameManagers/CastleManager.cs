/*
 * Switches rendering to the scene object named "CastleCamera" while this singleton component is
 * enabled. Awake finds the camera once. OnEnable activates it, makes it current and hands it to
 * GameManager, and OnDisable deactivates it again.
 */
using Utils;
using UnityEngine;

namespace Game.World.GameManagers
{
    public class CastleManager : MonoBehaviourSingleton<CastleManager>
    {
        [HideInInspector] public Camera castleCamera;
        
        protected override void Awake()
        {
            base.Awake();
            
            castleCamera = ObjectFinder.FindObjectInScene("CastleCamera").GetComponent<Camera>();
        }

        private void OnEnable()
        {
            castleCamera.gameObject.SetActive(true);
            Camera.SetupCurrent(castleCamera);
            GameManager.Instance.CurrentCamera = castleCamera;
        }

        private void OnDisable()
        {
            if (castleCamera != null && castleCamera.gameObject.activeSelf)
            {
                castleCamera.gameObject.SetActive(false);
            }
        }
    }
}
