/*
 * An ownable building that pays its owner one randomly chosen entry of resourcesPerTurn at each
 * week end. It subscribes to TurnManager.OnWeekEnd in Start and unsubscribes in OnDestroy. A
 * player taking ownership from someone else is paid one random entry at once, and floating texts
 * are spawned over the building, staggered by MEC coroutines. Open and OpenBuilding pass only the
 * active unit through to the base class. An empty resourcesPerTurn turns every payout into a
 * no-op.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Indicators;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace Game.World.Buildings.RandomResourceBuildings
{
    public class RandomResourceBuilding : Building
    {
        [SerializeField] public List<ResourceValue> resourcesPerTurn = new();
        [SerializeField] protected FloatingText floatingTextPrefab;
        public int prefabId;

        protected override bool CanSetOwner => true;

        protected override void Start()
        {
            base.Start();
            TurnManager.Instance.OnWeekEnd += OnWeekEnd;
        }

        public override void Open(Unit unit)
        {
            // A null unit skips the active-unit check and still reaches base.Open; only a non-null
            // unit other than the active one is turned away.
            if (unit != null && (WorldManager.ActiveUnit == null ||
                unit.gameObject.GetInstanceID() != WorldManager.ActiveUnit.gameObject.GetInstanceID()))
            {
                return;
            }

            base.Open(unit);
        }

        protected override void OpenBuilding(Unit unit)
        {
            if (WorldManager.ActiveUnit == null ||
                unit.gameObject.GetInstanceID() != WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            base.OpenBuilding(unit);
        }

        private void OnDestroy()
        {
            if (TurnManager.Instance != null)
            {
                TurnManager.Instance.OnWeekEnd -= OnWeekEnd;
            }
        }

        private void OnWeekEnd()
        {
            var resource = GetRandomResource();

            if (owner != null && resource != null)
            {
                owner.ResourceInventory.Add(resource);
            }
        }

        public override void SetOwner(Player player)
        {
            var resource = GetRandomResource();
            
            // Reassigning the current owner pays nothing, and base.SetOwner is still called in
            // both cases.
            if (owner != player && resource != null)
            {
                player.ResourceInventory.Add(resource);
                SpawnResourcePickups();
            }
            
            base.SetOwner(player);
        }

        private ResourceValue GetRandomResource()
        {
            if (resourcesPerTurn.Count < 1)
            {
                return null;
            }
            
            // Random.Range with int arguments excludes the upper bound, so a list of 3 yields
            // index 0, 1 or 2.
            return resourcesPerTurn[Random.Range(0, resourcesPerTurn.Count)];
        }

        private void SpawnResourcePickups()
        {
            if (floatingTextPrefab == null)
            {
                return;
            }

            for (var i = 0; i < resourcesPerTurn.Count; i++)
            {
                // Each text starts i/2 seconds late, which gives 0, 0.5 and 1 second for three
                // entries, so they appear one after another.
                Timing.RunCoroutine(SpawnResourcePickup(resourcesPerTurn[i], i / 2f));
            }
        }

        private IEnumerator<float> SpawnResourcePickup(ResourceValue resourceValue, float delay)
        {
            yield return Timing.WaitForSeconds(delay);
            Instantiate(floatingTextPrefab)
                .Pop(transform.position, $"+{resourceValue.value}", resourceValue.resourceData.icon);
        }
    }
}
