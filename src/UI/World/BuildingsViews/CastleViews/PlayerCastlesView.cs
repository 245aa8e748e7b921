/*
 * Keeps a list of castle entries for the human player whose turn it is. Each player's entries are
 * built the first time that player becomes current and are kept afterwards. On a player change,
 * the previous player's entries are hidden and the new one's are shown. From then on, that
 * player's castle added and removed events create an entry from the prefab under the content
 * transform, or destroy one.
 */
using TMPro;
using UnityEngine;
using Game.World.GameManagers;
using Game.World.Players;
using System.Collections.Generic;
using Game.World.Buildings.Castles;

namespace UI.World.BuildingsViews.CastleViews
{
    public class PlayerCastlesView : MonoBehaviour
    {
        [SerializeField] RectTransform contentTransform;
        [SerializeField] GameObject castleViewPrefab;

        /// <summary>
        /// The outer key is the player's GameObject instance ID and the inner key is the castle's.
        /// A player being present as a key also marks that its castle events are already
        /// subscribed.
        /// </summary>
        Dictionary<int, Dictionary<int, ViewCastleListItem>> playerCastlesViews;
        Player currentPlayer;

        void Start()
        {
            playerCastlesViews = new Dictionary<int, Dictionary<int, ViewCastleListItem>>();

            // Applies the player who is current at start directly; OnPlayerChanged repeats the AI
            // and neutral check itself.
            OnPlayerChanged(MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer());
            MonoBehaviourSingleton<TurnManager>.Instance.OnPlayerChanged += TurnManagerOnPlayerChanged;
        }

        void TurnManagerOnPlayerChanged(Player player)
        {
            // AI and neutral turns are ignored, so the last human player's list stays visible
            // through them.
            if (player == null || player.playerData.isAi || player.playerData.isNeutral)
            {
                return;
            }

            // The event's player is replaced by the turn manager's current non-AI player.
            player = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayerNonAi();

            OnPlayerChanged(player);
        }

        void OnPlayerChanged (Player player)
        {
            // Hiding runs before the filter below, so an AI or neutral player passed here leaves
            // no entries shown.
            DisableLastPlayerViews(currentPlayer);

            if (player == null || player.playerData.isAi || player.playerData.isNeutral)
            {
                return;
            }

            Dictionary<int, ViewCastleListItem> views;

            // On a player's first appearance, this creates its map, subscribes once to its castle
            // events and builds entries for the castles it already has.
            if (playerCastlesViews.TryGetValue(player.gameObject.GetInstanceID(), out views) == false)
            {
                views = new Dictionary<int, ViewCastleListItem>();
                playerCastlesViews.Add(player.gameObject.GetInstanceID(), views);

                player.OnCastleAdded += PlayerOnCastleAdded;
                player.OnCastleRemoved += PlayerOnCastleRemoved;

                foreach (var castle in player.castles)
                {
                    // At this point currentPlayer is still the previous player, so these entries
                    // are created inactive, and EnablePlayerViews below then shows them.
                    SetCastleView(player, castle);
                }
            }
            currentPlayer = player;
            EnablePlayerViews(currentPlayer);
        }

        void EnablePlayerViews(Player player)
        {
            if (player == null)
            {
                return;
            }

            Dictionary<int, ViewCastleListItem> views;

            if (playerCastlesViews.TryGetValue(player.gameObject.GetInstanceID(), out views))
            {
                foreach (var item in views.Values)
                {
                    item.gameObject.SetActive(true);
                }
            }
        }

        void DisableLastPlayerViews(Player player)
        {
            if (player == null)
            {
                return;
            }

            Dictionary<int, ViewCastleListItem> views;

            if (playerCastlesViews.TryGetValue(player.gameObject.GetInstanceID(), out views))
            {
                foreach (var item in views.Values)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        void PlayerOnCastleAdded(Player player, Castle castle)
        {
            SetCastleView(player, castle);
        }

        void PlayerOnCastleRemoved(Player player, Castle castle)
        {
            Dictionary<int, ViewCastleListItem> views;
            ViewCastleListItem castleView;

            // A removal for an unknown player or an unlisted castle is ignored.
            if (playerCastlesViews.TryGetValue(player.gameObject.GetInstanceID(), out views))
            {
                if (views.TryGetValue(castle.gameObject.GetInstanceID(), out castleView))
                {
                    // The entry leaves the map before its GameObject is destroyed, so later
                    // lookups cannot return it.
                    views.Remove(castle.gameObject.GetInstanceID());
                    Destroy(castleView.gameObject);
                }
            }
        }

        void SetCastleView(Player player, Castle castle)
        {
            if (castle == null)
            {
                return;
            }

            Dictionary<int, ViewCastleListItem> views;

            ViewCastleListItem castleView;

            // An entry is created only when the player already has a map and the castle has no
            // entry yet, so repeated add events do not duplicate entries.
            if (playerCastlesViews.TryGetValue(player.gameObject.GetInstanceID(), out views) && views.TryGetValue(castle.gameObject.GetInstanceID(), out castleView) == false)
            {
                var grid = Instantiate(castleViewPrefab, contentTransform);
                castleView = grid.GetComponent<ViewCastleListItem>();

                castleView.Init(castle);
                // An entry for a player other than the current one starts hidden and is shown when
                // that player becomes current.
                if (currentPlayer == null || player.gameObject.GetInstanceID() != currentPlayer.gameObject.GetInstanceID())
                {
                    grid.SetActive(false);
                }
                else
                {
                    grid.SetActive(true);
                }
                views.Add(castle.gameObject.GetInstanceID(), castleView);
            }
        }
    }
}
