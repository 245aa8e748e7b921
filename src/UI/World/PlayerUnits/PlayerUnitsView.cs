/*
 * Keeps the on-screen list of unit entries for the human player whose turn it is. Entries are
 * cached per player in a two-level dictionary. They are built the first time that player becomes
 * current and extended through the player's OnUnitAdded event. On each player change, the previous
 * player's entries are hidden and the new player's are shown or refreshed. A unit's death destroys
 * its entry. Entries whose unit reference has become null are pruned whenever a player's entries
 * are hidden or shown.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;

namespace UI.World.PlayerUnits
{
    public class PlayerUnitsView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform contentTransform;
        [SerializeField]
        private GameObject unitViewPrefab;
        /// <summary>
        /// The outer key is the player GameObject instance ID, the inner key is the unit GameObject
        /// instance ID, and the value is the list item created for that unit.
        /// </summary>
        private Dictionary<int, Dictionary<int, ViewUnitListItem>> playerUnitsViews;

        private Player currentPlayer;
        
        private void Awake()
        {
            if (contentTransform == null)
            {
                contentTransform = GetComponent<RectTransform>();
            }
        }

        void Start()
        {
            // The dictionary must exist before OnPlayerChanged runs, because that method looks
            // players up in it.
            playerUnitsViews = new Dictionary<int, Dictionary<int, ViewUnitListItem>>();
            TurnManager.Instance.OnPlayerChanged += TurnManagerOnPlayerChanged;
            OnPlayerChanged(TurnManager.Instance.GetCurrentPlayer());
        }

        /// <summary>
        /// AI and neutral players are ignored, so the list keeps showing the last human player
        /// during their turns. For a human player, the shown player is re-read from TurnManager
        /// instead of taken from the event argument.
        /// </summary>
        private void TurnManagerOnPlayerChanged(Game.World.Players.Player player)
        {
            if (player == null || player.playerData.isAi || player.playerData.isNeutral)
                return;
            player = TurnManager.Instance.GetCurrentPlayerNonAi();
            OnPlayerChanged(player);
        }

        private void OnPlayerChanged(Game.World.Players.Player player)
        {
            DisableLastPlayerViews(currentPlayer);
            
            if (player == null || player.playerData.isAi || player.playerData.isNeutral)
                return;
            
            // On a player's first visit, this creates its unit map, subscribes once to its unit
            // additions and builds entries for the units from GetUnits(true). Later visits reuse
            // the cached map.
            if (!playerUnitsViews.TryGetValue(player.gameObject.GetInstanceID(), out var value))
            {
                value = new Dictionary<int, ViewUnitListItem>();
                playerUnitsViews.Add(player.gameObject.GetInstanceID(), value);
                player.OnUnitAdded += PlayerOnUnitAdded;
                foreach (var unit in player.GetUnits(true))
                {
                    SetUnitView(unit);
                }
            }

            currentPlayer = player;
            EnablePlayerViews(currentPlayer);
        }

        private void EnablePlayerViews(Player player)
        {
            if (player == null) return;
            if (!playerUnitsViews.TryGetValue(player.gameObject.GetInstanceID(), out var value))
                return;
            // Iterates over a snapshot so entries can be removed from the dictionary inside the
            // loop.
            var unitViews = value.ToList();
            for (int i = unitViews.Count - 1; i >= 0; i--)
            {
                var item = unitViews[i].Value;
                if (item.unit == null)
                {
                    value.Remove(unitViews[i].Key);
                    Destroy(item.gameObject);
                }
                else if (item.unit.gameObject.activeSelf)
                {
                    item.Refresh();
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
        
        private void DisableLastPlayerViews(Player player)
        {
            if (player == null) return;
            if (!playerUnitsViews.TryGetValue(player.gameObject.GetInstanceID(), out var value))
                return;
            var unitViews = value.ToList();
            for (int i = unitViews.Count - 1; i >= 0; i--)
            {
                var item = unitViews[i].Value;
                if (item.unit == null)
                {
                    value.Remove(unitViews[i].Key);
                    Destroy(item.gameObject);
                }
                else 
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        private void PlayerOnUnitAdded(Unit unit)
        {
            SetUnitView(unit);
        }


        private void SetUnitView(Unit unit)
        {
            if (unit == null  || unit.BaseWorldObject == null || unit.BaseWorldObject.GetOwner() == null)
            {
                Debug.Log($"Cos jest zjebane z unitem napraw to! To nie wina skryptu");
                return;
            }
            
            // Units whose owner has no map yet are skipped; their entries are built from GetUnits
            // when that owner first becomes current.
            if (!playerUnitsViews.TryGetValue(unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID(),
                out var playerHeroes)) return;
            if (playerHeroes == null)
                return;
            if (!playerHeroes.TryGetValue(unit.gameObject.GetInstanceID(), out var value))
            {
                var viewHero = Instantiate(unitViewPrefab, contentTransform);
                value = viewHero.GetComponent<ViewUnitListItem>();
                value.SetUnit(unit);
                // Entries for any player other than the current one are created hidden, so only
                // one player's units are visible.
                if (currentPlayer == null || unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID() != currentPlayer.gameObject.GetInstanceID())
                {
                    viewHero.SetActive(false);
                }
                playerHeroes.Add(unit.gameObject.GetInstanceID(), value);
                unit.OnDeath += UnitOnDeath;
            }
        }

        private void UnitOnDeath(Unit unit)
        {
            // Looks up the dead unit's entry by owner and unit instance IDs, then removes and
            // destroys it; if either map lacks it, nothing happens.
            if (playerUnitsViews.TryGetValue(unit.BaseWorldObject.GetOwner().gameObject.GetInstanceID(), out var unitViews)
                         && unitViews.TryGetValue(unit.gameObject.GetInstanceID(), out var view))
            {
                unitViews.Remove(unit.gameObject.GetInstanceID());
                Destroy(view.gameObject);
            }
        }

     
    }
}
