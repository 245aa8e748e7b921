// Stand-in for CreativeSpore.SuperTilemapEditor.TilemapGroup (Super Tilemap Editor): the tilemaps under one object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>Groups the <see cref="STETilemap"/>s of its child objects.</summary>
    public class TilemapGroup : MonoBehaviour
    {
        public List<STETilemap> Tilemaps => GetComponentsInChildren<STETilemap>(true).ToList();

        /// <summary>The child tilemap with this name, or null.</summary>
        public STETilemap this[string tilemapName] => Tilemaps.FirstOrDefault(t => t.name == tilemapName);
    }
}
