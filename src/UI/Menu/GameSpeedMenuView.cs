/*
 * Handlers for the world and battle speed sliders. Each value is clamped to the range 1 to 10,
 * sent to every EntitySpeed found in the scene under its event name, and then stored in the
 * settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Utils.Extensions;

namespace UI.Menu
{
    public class GameSpeedMenuView : MonoBehaviour
    {
        private void Awake()
        {

        }

        public void WorldSpeedValueChanged(float speed)
        {
            SpeedValueChanged(ref speed, 1f, 10f, "worldSpeed");
            DradariaSettings.SettingsManager.Settings.worldSpeed = speed;
        }

        public void BattleSpeedValueChanged(float speed)
        {
            SpeedValueChanged(ref speed, 1f, 10f, "battleSpeed");
            DradariaSettings.SettingsManager.Settings.battleSpeed = speed;
        }

        /// <summary>
        /// Clamps speed in place through ref, so the caller stores the clamped value. For example,
        /// 12 becomes 10 and 0.5 becomes 1. Every EntitySpeed then gets the same event name and
        /// value.
        /// </summary>
        public void SpeedValueChanged(ref float speed, float min, float max, string eventName)
        {
            if (speed < min)
            {
                speed = min;
            }
            else if (speed > max)
            {
                speed = max;
            }
            var entitySpeeds = ObjectFinder.FindObjectInScene<EntitySpeed>();
            foreach (var entity in entitySpeeds)
            {
                entity.SetSpeed(eventName, speed);
            }
        }

        void Update()
        {

        }
    }
}
