/*
 * Holds the game's user settings and saves them as JSON in Unity's persistent data folder.
 * SettingsManager loads them lazily on first access to Settings. If no file exists yet, it writes
 * the defaults out at once. Settings holds speeds, display flags and a nested audio block, all
 * serialized together. SettingsLoader asks the audio options view to reload when a scene starts,
 * if that view exists.
 */
using System;
using System.IO;
using UnityEngine;

namespace DradariaSettings
{
    [Serializable]
    public class Settings
    {
        public float worldSpeed = 2f;
        public float battleSpeed = 1.5f;
        public bool showDialogs = true;
        public bool showTaunts = true;
        public bool retroMode = false;
        public Game.World.Indicators.UnitIndicatorType unitIndicatorType = Game.World.Indicators.UnitIndicatorType.Units;

        public DradariaAudioSettings dradariaAudioSettings = new DradariaAudioSettings();
        public bool showTips = true;

        /// <summary>
        /// Only the exact strings "worldSpeed" and "battleSpeed" map to a field. Any other name,
        /// including null, gets the neutral multiplier 1.
        /// </summary>
        public float GetSpeed(string name)
        {
            switch (name)
            {
                case "worldSpeed":
                    return worldSpeed;
                case "battleSpeed":
                    return battleSpeed;
            }

            return 1f;
        }
    }

    [Serializable]
    public class DradariaAudioSettings
    {
        public float masterAudio = 0.5f;

        public float musicAudio = 1f;
        public float environmentAudio = 1f;

        public float sfxAudio = 1f;
        public float uiAudio = 1f;

        public float dialogsAudio = 1f;
    }

    public static class SettingsManager
    {
        public static Settings Settings
        {
            get
            {
                // Loads on the first read, so callers never see a null Settings.
                if (_settings == null) Load();


                return _settings;
            }
        }

        private static readonly string FilePath = Application.persistentDataPath + "/dradariaSettings.json";
        private static Settings _settings;

        public static void Load()
        {
            // An existing file replaces the in-memory settings completely.
            if (File.Exists(FilePath))
            {
                _settings = JsonUtility.FromJson<Settings>(File.ReadAllText(FilePath));
                return;
            }

            // With no file yet, the defaults are saved straight away, so the next Load reads from
            // disk.
            _settings = new Settings();
            Save();
        }

        public static void Save()
        {
            // Writes whatever _settings holds now, so changes made through Settings persist only
            // when this is called.
            string json = JsonUtility.ToJson(_settings);
            File.WriteAllText(FilePath, json);
        }
    }

    public class SettingsLoader : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // The audio view may not exist in every scene, hence the null check.
            if (UI.Menu.AudioOptionsView.Instance != null)
            {
                UI.Menu.AudioOptionsView.Instance.Load();
            }
        }
    }
}
