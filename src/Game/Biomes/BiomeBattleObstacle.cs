/*
 * Blocks battlefield hexes under an obstacle while it is active. Enabling the object marks every
 * HexNode found among the colliders overlapping its Rigidbody2D as not walkable, and disabling
 * marks them walkable again. The work runs through a MEC coroutine that ends after one pass.
 */
using System.Collections.Generic;
using System.Linq;
using Game.HexGrids;
using MEC;
using UnityEngine;

namespace Game.Biomes
{
    [RequireComponent(typeof(Collider2D))]
    public class BiomeBattleObstacle : MonoBehaviour
    {
        void OnEnable()
        {
            Timing.RunCoroutine(_SetWalkable(false));
        }

        void OnDisable()
        {
            Timing.RunCoroutine(_SetWalkable(true));
        }

        private IEnumerator<float> _SetWalkable(bool isWalkable)
        {
            foreach (HexNode hexNode in HexNodes())
            {
                hexNode.isWalkable = isWalkable;
            }
            yield break;
        }

        private List<HexNode> HexNodes()
        {
            Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
            // The buffer caps the lookup at 50 overlapping colliders. OverlapCollider returns how
            // many entries it filled, and only that many are read.
            Collider2D[] columns = new Collider2D[50];
            int amount = rigidbody.OverlapCollider(new ContactFilter2D(), columns);
            return columns
                .Take(amount)
                .Select(x => x.gameObject.GetComponent<HexNode>())
                .Where(x => x!=null)
                .ToList();
        }
    }
}
