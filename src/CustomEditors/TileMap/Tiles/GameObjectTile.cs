/*
 * A tile asset that gives every cell it paints the same sprite, GameObject and collider type,
 * taken from its three public fields, with an identity transform.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace CustomEditors.TileMap.Tiles
{
    [CreateAssetMenu(fileName = "New GameObject Tile", menuName = "Tiles/GameObject Tile")]
    public class GameObjectTile : TileBase
    {
        public GameObject defaultGameObject;
        public Sprite defaultSprite;
        public Tile.ColliderType defaultColliderType = Tile.ColliderType.Grid;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = defaultSprite;
            tileData.gameObject = defaultGameObject;
            tileData.colliderType = defaultColliderType;
            // LockTransform keeps the identity transform set below from being changed through the
            // tilemap.
            tileData.flags = TileFlags.LockTransform;
            tileData.transform = Matrix4x4.identity;
        }
    }
}
