/*
 * An ownable building that adds its whole resourcesPerTurn list to the owner's inventory at each
 * day end. It subscribes to TurnManager.OnDayEnd in Start and unsubscribes in OnDestroy if the
 * TurnManager still exists. When ownership passes to a different player, that player is paid the
 * same list at once. A floating text per entry then appears over the building, half a second
 * apart.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Indicators;
using Game.World.Items.Resources;
using Game.World.Players;
using MEC;
using UnityEngine;

namespace Game.World.Buildings.ResourceBuildings
{
    public class ResourceBuilding : Building
    {
        [SerializeField] public List<ResourceValue> resourcesPerTurn = new();
        [SerializeField] protected FloatingText floatingTextPrefab;
        public int prefabId;

        protected override bool CanSetOwner => true;

        protected override void Start()
        {
            base.Start();
            TurnManager.Instance.OnDayEnd += InstanceOnDayEnd;
        }

        private void OnDestroy()
        {
            if (TurnManager.Instance != null)
            {
                TurnManager.Instance.OnDayEnd -= InstanceOnDayEnd;
            }
        }

        private void InstanceOnDayEnd()
        {
            // An unowned building produces nothing at day end.
            if (owner != null)
            {
                owner.ResourceInventory.Add(resourcesPerTurn);
            }
        }

        public override void SetOwner(Player player)
        {
            // The comparison runs before base.SetOwner changes owner, so a capture is detected
            // against the previous owner.
            if (owner != player)
            {
                player.ResourceInventory.Add(resourcesPerTurn);
                SpawnResourcePickups();
            }
            base.SetOwner(player);
        }

        private void SpawnResourcePickups()
        {
            if (floatingTextPrefab == null)
            {
                return;
            }

            for (var i = 0; i < resourcesPerTurn.Count; i++)
            {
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
