/*
 * Serializable group of the sprites used to show a unit in different places.
 */
using System;
using UnityEngine;

namespace Game.World.Players.Units
{
    [Serializable]
    public class UnitIcons
    {
        public Sprite icon;
        public Sprite sprite;
        public Sprite inventoryIcon;
        public Sprite dialogIcon;
    }
}
