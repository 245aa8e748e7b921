/*
 * Serializable record of one saved game: display fields, save time, file location, level id and
 * autosave flag.
 */
using System;

namespace SaveSystem
{
    [Serializable]
    public class GameSaveData
    {
        public string name;
        public int number;

        public DateTime saveTime;

        public string savePath;

        public int levelDataId;

        public bool autoSave;

        public string fileSaveName;
    }
}
