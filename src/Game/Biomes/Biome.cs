/*
 * A biome region on the world map that sets up the battlefield when a battle starts in it.
 * StartBattle picks a background sprite, an overlay sprite and one obstacle container. Each choice
 * first uses a name stored on the ground tile under the defender and otherwise picks at random
 * from the serialized list. EndBattle deactivates the container chosen last, so StartBattle and
 * EndBattle are expected in pairs. IsInBiome tests a point against the 2D colliders gathered at
 * Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.HexGrids;
using Game.World.GameManagers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Biomes
{
    public class Biome : MonoBehaviour
    {
        [SerializeField] private Collider2D[] collider2Ds;
        [SerializeField] private List<Sprite> backgrounds;
        [SerializeField] private List<Sprite> backgroundOverlays;
        [SerializeField] private List<BiomeObstacleContainer> obstacles = new List<BiomeObstacleContainer>();

        private BiomeObstacleContainer _activeObstacles;

        void Awake()
        {
            // At Awake the serialized array is replaced by the active Collider2D components on
            // this object and its children; colliders on inactive children are not included.
            collider2Ds = GetComponentsInChildren<Collider2D>();
        }

        public void StartBattle(Battlefield battlefield, Vector3 defenderPosition)
        {
            battlefield.battlefieldBackground.sprite = GetBackground(defenderPosition);
            battlefield.battlefieldBackgroundOverlay.sprite = GetBackgroundOverlay(defenderPosition);
            EnableObstacles(defenderPosition);
        }
        public void EndBattle(Battlefield battlefield)
        {
            DisableObstacles();
        }

        public bool IsInBiome(Vector2 position)
        {
            // True when any collider contains the point; with no colliders the result is false.
            return collider2Ds.Any(x => x.OverlapPoint(position));
        }

        private Sprite GetBackground(Vector3 defenderPosition)
        {
            // A tile parameter naming a sprite takes priority. A blank value, or a name that
            // matches no sprite in the list, falls through to a random pick.
            string worldSetBackground = WorldManager.Instance.GetGroundTileParam<string>("battleBg", defenderPosition);
            if (!string.IsNullOrWhiteSpace(worldSetBackground))
            {
                Sprite background = backgrounds.FirstOrDefault(x => x.name == worldSetBackground);
                if (background != null)
                {
                    return background;
                }
            }
            // Random.Range with int bounds excludes the upper bound, so with three sprites the
            // index is 0, 1 or 2.
            return backgrounds[Random.Range(0, backgrounds.Count)];
        }

        private Sprite GetBackgroundOverlay(Vector3 defenderPosition)
        {
            // Same lookup as GetBackground, keyed by the tile's battleExtraBg parameter and the
            // overlay list.
            string worldSetBackgroundOverlay = WorldManager.Instance.GetGroundTileParam<string>("battleExtraBg", defenderPosition);
            if (!string.IsNullOrWhiteSpace(worldSetBackgroundOverlay))
            {
                Sprite background = backgroundOverlays.FirstOrDefault(x => x.name == worldSetBackgroundOverlay);
                if (background != null)
                {
                    return background;
                }
            }
            return backgroundOverlays[Random.Range(0, backgroundOverlays.Count)];
        }

        private void EnableObstacles(Vector3 defenderPosition)
        {
            // With no containers configured nothing is activated, and _activeObstacles keeps its
            // previous value.
            if (obstacles == null || obstacles.Count < 1)
            {
                return;
            }
            string worldSetObstacle = WorldManager.Instance.GetGroundTileParam<string>("battleObstacle", defenderPosition);
            if (!string.IsNullOrWhiteSpace(worldSetObstacle))
            {
                BiomeObstacleContainer obstacle = obstacles.FirstOrDefault(x => x.name == worldSetObstacle);
                if (obstacle != null)
                {
                    // The chosen container is stored so DisableObstacles can turn the same one off
                    // when the battle ends.
                    _activeObstacles = obstacle;
                    _activeObstacles.gameObject.SetActive(true);
                    return;
                }
            }
            _activeObstacles = obstacles[Random.Range(0, obstacles.Count)];
            if (_activeObstacles != null)
            {
                _activeObstacles.gameObject.SetActive(true);
            }
        }

        private void DisableObstacles()
        {
            // Only the container chosen by the last EnableObstacles call is deactivated. The field
            // is not cleared.
            if (_activeObstacles != null)
            {
                _activeObstacles.gameObject.SetActive(false);
            }
        }
    }
}
