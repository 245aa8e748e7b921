/*
 * Holds the hex grid, spawn nodes, hero anchors and background renderers of a battle scene, and
 * passes the start and end of a fight to a biome. StartBattle clears grid marks and stores the
 * biome, so that OnCloseBattleFeedBack can later call back into that same biome. EndBattle frees
 * the board for the next fight.
 */
using Game.Biomes;
using Game.HexGrids;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Game.Battle
{
    [RequireComponent(typeof(HexGrid))]
    public class Battlefield : MonoBehaviourSingleton<Battlefield>
    {
        private Biome _biome;

        #region Prefab
        public HexGrid hexGrid;
        public Transform attackerHeroTransform;
        public Transform attackerHeroTransform2;
        public Transform defenderHeroTransform;
        public Transform defenderHeroTransform2;
        public List<HexNode> attackerNodes;
        public List<HexNode> attackerNodes2Hex;
        public List<HexNode> defenderNodes;
        public List<HexNode> defenderNodes2Hex;
        #endregion

        #region Scene
        public SpriteRenderer battlefieldBackground;
        public SpriteRenderer battlefieldBackgroundOverlay;
        #endregion

        protected override void Awake()
        {
            // Renderers left unassigned in the inspector are looked up by scene object name, so
            // inspector values take precedence over the lookup.
            if (battlefieldBackground == null)
            {
                battlefieldBackground = ObjectFinder.FindObjectInScene("BattlefieldBackground").GetComponent<SpriteRenderer>();
            }
            
            if (battlefieldBackgroundOverlay == null)
            {
                battlefieldBackgroundOverlay = ObjectFinder.FindObjectInScene("BattlefieldBackgroundOverlay").GetComponent<SpriteRenderer>();
            }
        }

        public void StartBattle(Biome biome, Vector3 defenderPosition)
        {
            hexGrid.ClearMarks();
            // With a null biome the marks are still cleared, but _biome keeps whatever biome an
            // earlier battle stored, and OnCloseBattleFeedBack would end that one.
            if (biome != null)
            {
                _biome = biome;
                biome.StartBattle(this, defenderPosition);
            }
        }
        //End Battle
        public void OnCloseBattleFeedBack()
        {
            if (_biome != null)
            {
                _biome.EndBattle(this);
            }
        }

        public void EndBattle()
        {
            hexGrid.ClearMarks();
            // Every node in the grid is reset, not only the spawn lists, so hexes that units moved
            // onto during the fight are freed as well.
            foreach (var node in hexGrid.hexes.Values)
            {
                node.isWalkable = true;
                node.battleUnit = null;
            }
        }
    }
}
