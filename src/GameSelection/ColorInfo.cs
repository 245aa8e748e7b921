/*
 * Pairs a sprite with a colour, and tags each instance with its own Guid.
 */
using System;
using UnityEngine;

namespace GameSelection
{
    [System.Serializable]
    public class ColorInfo
    {
        public Sprite icon;
        public Color color;

        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
