// Stand-in for CreativeSpore.SuperTilemapEditor.Tile (Super Tilemap Editor): one tile and its parameters.
using System;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>A tile of a tileset; only its parameters are kept.</summary>
    [Serializable]
    public class Tile
    {
        public ParameterContainer paramContainer = new ParameterContainer();
    }
}
