/*
 * Icon and title pair, used by LevelData for its win and lose condition lists.
 */
using UnityEngine;

namespace GameSelection
{
    [System.Serializable]
    public class WinLoseInfo
    {
        public Sprite icon;
        public string title;
    }
}
