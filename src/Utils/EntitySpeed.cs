/*
 * Sends a speed value to listeners for one named event. On enable it sends the saved setting, and
 * later it forwards values from SetSpeed when the name matches.
 */
using DradariaSettings;
using UnityEngine;
using UnityEngine.Events;

namespace Utils {
    public class EntitySpeed : MonoBehaviour {
        public string eventName;
        public EntitySpeedEvent entitySpeedEvent;

        private void OnEnable() {
             entitySpeedEvent?.Invoke(SettingsManager.Settings.GetSpeed(eventName));            
        }

        public void SetSpeed(string eventName, float speed) {
            // The comparison is exact and case-sensitive; for example, SetSpeed("walk", 2) is
            // ignored unless eventName is "walk".
            if (this.eventName != eventName) { return; }
            entitySpeedEvent?.Invoke(speed);
        }
    }
    
    [System.Serializable] public class EntitySpeedEvent : UnityEvent<float> {}
}
