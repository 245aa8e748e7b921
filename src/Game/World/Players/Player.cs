/*
 * Holds one player's units, castles, resources and quests, and keeps ownership on both sides in
 * step: adding a castle or unit also sets its owner and fires an event, and a unit's death removes
 * it through RemoveUnit. Awake wires ownership and death handlers for units already in the
 * serialized list and sets up the quest container. Init then applies the PlayerData start setup:
 * castle data, units found among the children, the starting unit, resources and an artifact. The
 * turn system calls StartTurn and EndTurn to select and deselect the active unit. FixedUpdate
 * reports a loss once the castle and unit lists are both empty.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Modifiers.Player;
using Game.World.Players.Units;
using Game.World.Quests;
using SI;
using UnityEngine;
using Unit = Game.World.Players.Units.Unit;

namespace Game.World.Players
{
    public class Player : MonoBehaviour
    {
        [SerializeField]
        private PlayerModifiersContainer playerModifiersContainer;

        /// <summary>
        /// Looked up among the children on first read and cached, so a container left unassigned in
        /// the Inspector is still found.
        /// </summary>
        public PlayerModifiersContainer PlayerModifiersContainer
        {
            get
            {
                if (playerModifiersContainer == null)
                    playerModifiersContainer = GetComponentInChildren<PlayerModifiersContainer>();

                return playerModifiersContainer;
            }
        }

        [SerializeField]
        private List<Unit> units = new();

        public List<Castle> castles = new();
        
        public QuestContainer questContainer;

        [SerializeField]
        private ResourceInventory resourceInventory;

        /// <summary>
        /// Created on first access if absent, so Init can add starting resources without checking
        /// for null.
        /// </summary>
        public ResourceInventory ResourceInventory
        {
            get
            {
                if (resourceInventory == null) resourceInventory = new ResourceInventory();
                return resourceInventory;
            }
        }

        public PlayerData playerData;
        public int order;

        /// <summary>
        /// Counts only live units that are not base defenders, so a player with nothing but base
        /// defenders reports false.
        /// </summary>
        public bool HasUnits
        {
            get
            {
                if(units!=null)
                {
                    return units.Any(x => x != null && !x.isBaseDefendingUnit && x.isAlive);
                }
                return false;
            }
        }

        /// <summary>
        /// With active set to false, inactive units are returned too; the null, base-defender and
        /// alive filters always apply, and the result is a new list the caller can change.
        /// </summary>
        public List<Unit> GetUnits(bool active = true)
        {
            if (units != null)
            {
                return units.Where(x => x != null && !x.isBaseDefendingUnit && x.isAlive && (!active || x.IsActive())).ToList();
            }
            return new List<Unit>();
        }
        /// <summary>
        /// Called with the player's setup after Awake; the first castle and first unit in their
        /// lists receive the start data.
        /// </summary>
        public void Init(PlayerData setPlayerData)
        {
            playerData = setPlayerData;

            var castle = castles.FirstOrDefault();
            if (castle != null)
            {
                castle.Init(playerData.startCastleData);
            }

            // Units are collected from the children, including inactive ones, only when the
            // serialized list is empty, and each goes through AddUnit so its owner, parent and
            // death handler are set.
            if (units == null || !units.Any())
            {
                units = new List<Unit>();
                var componentInChildren = GetComponentsInChildren<Unit>(true);
                foreach (var unit in componentInChildren)
                {
                    AddUnit(unit);
                }
            }

            var firstUnit = units.FirstOrDefault();

            if (firstUnit != null)
            {
                firstUnit.Init(playerData.startingUnit);
            }

            if (setPlayerData.resourceInventory != null)
            {
                ResourceInventory.Add(setPlayerData.resourceInventory);
            }

            if (setPlayerData.randomResource != null)
            {
                ResourceInventory.Add(setPlayerData.randomResource);
            }

            // The artifact goes into an empty equipment slot of the first unit; if
            // AddItemToEmptySlot returns false it falls back to that unit's inventory, and it is
            // dropped when there is no first unit.
            if (setPlayerData.randomArtifact != null && firstUnit != null && !firstUnit.equipment.AddItemToEmptySlot(setPlayerData.randomArtifact))
            {
                firstUnit.inventory.Add(setPlayerData.randomArtifact);
            }
        }

        public delegate void OnCastleAddedDelegate(Player player, Castle castle);
        public event OnCastleAddedDelegate OnCastleAdded;

        public delegate void OnCastleRemovedDelegate(Player player, Castle castle);
        public event OnCastleRemovedDelegate OnCastleRemoved;

        public delegate void OnUnitAddedDelegate(Unit unit);
        public event OnUnitAddedDelegate OnUnitAdded;
        Unit _activeUnit;
        /// <summary>
        /// Cached unit that is re-resolved whenever it is missing, inactive or dead; the fallback
        /// scans the raw list, so unlike GetUnits it can pick a base-defending unit.
        /// </summary>
        public Unit ActiveUnit
        {
            get
            {
                if (_activeUnit == null || !_activeUnit.IsActive() || !_activeUnit.isAlive)
                {
                    _activeUnit = units.FirstOrDefault(x => x != null && x.isAlive && x.IsActive());
                }
                return _activeUnit;
            }
            // Null or inactive values are ignored, so assigning null never clears the cache; it
            // only changes once the getter finds the cached unit invalid.
            set
            {
                if (value != null && value.IsActive())
                {
                    _activeUnit = value;
                }
            }
        }
        /// <summary>
        /// True only for a local, non-AI player whose fraction is not Neutral.
        /// </summary>
        public bool IsValidForAchievements => !playerData.isAi && !playerData.isNeutral && playerData.isLocal;
        /// <summary>
        /// A disabled player deactivates its own GameObject here, but the rest of Awake still runs.
        /// </summary>
        private void Awake()
        {
            if (playerData.disabled)
            {
                gameObject.SetActive(false);
            }

            if (GetComponent<PlayerSi>() == null)
            {
                gameObject.AddComponent<PlayerSi>();
            }

            if (units != null)
                foreach (var unit in units)
                {
                    if(unit == null)
                    {
                        Debug.Log("Zjebales liste unitow w graczu ....");
                        continue;
                    }

                    // A unit without a BaseWorldObject cannot take an owner, so its GameObject is
                    // destroyed and it gets no death handler.
                    if (unit.BaseWorldObject == null)
                    {
                        Debug.Log("Unit jest zjebany został usuniety. " + unit.name);
                        Destroy(unit.gameObject);
                        continue;
                    }
                    unit.BaseWorldObject.SetOwner(this);
                    unit.OnDeath += UnitOnDeath;
                }

            if (questContainer == null)
            {
                questContainer = new QuestContainer()
                {
                    owner = this
                };
            }

            // Owner is set again because a container that came from serialization may not yet
            // point at this player.
            questContainer.owner = this;
            questContainer.Init();

            // If the first unit is null or inactive the setter ignores it and the getter resolves
            // the unit later.
            ActiveUnit = units.FirstOrDefault();

            GetComponent<FoW.FogOfWarTeam>();
        }

        /// <summary>
        /// Neutral players skip turn handling entirely.
        /// </summary>
        public void StartTurn()
        {
            if (playerData.isNeutral) return;

            if (ActiveUnit != null)
            {
                // A selected unit that has lost its owner is claimed by this player before Select
                // runs.
                if (ActiveUnit.BaseWorldObject.GetOwner() == null)
                {
                    ActiveUnit.BaseWorldObject.SetOwner(this);
                }
                ActiveUnit.Select();
            }
        }
        
        public void EndTurn()
        {
            if (playerData.isNeutral) return;

            if (ActiveUnit != null)
            {
                ActiveUnit.Deselect();
            }
        }

        /// <summary>
        /// Before taking a castle from another player, that player's RemoveCastle runs first, while
        /// castle.owner still points at them, so it matches their first branch and fires their
        /// OnCastleRemoved.
        /// </summary>
        public void AddCastle(Castle castle)
        {
            if (castle == null) return;
            if (castle.owner != null && castle.owner.gameObject.GetInstanceID() != gameObject.GetInstanceID())
            {
                castle.owner.RemoveCastle(castle);
            }

            // Duplicates are detected by GameObject instance ID; a castle already in the list is
            // neither re-owned nor announced again.
            if (castles.All(x => x.gameObject.GetInstanceID() != castle.gameObject.GetInstanceID()))
            {
                castles.Add(castle);

                castle.SetOwner(this);
                OnCastleAdded?.Invoke(this, castle);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip entries.
        /// </summary>
        public void RemoveCastle(Castle castle)
        {
            for (var i = castles.Count - 1; i >= 0; i--)
            {
                var c = castles[i];
                if (c == null) continue;
                // The requested castle is removed only while it still names this player as owner;
                // in the same pass every other listed castle whose owner is now someone else is
                // also removed, each firing OnCastleRemoved.
                if (castle.gameObject.GetInstanceID() == c.gameObject.GetInstanceID()
                    && castle.owner.gameObject.GetInstanceID() == gameObject.GetInstanceID())
                {
                    castles.RemoveAt(i);
                    OnCastleRemoved?.Invoke(this, c);
                }
                else if (c.owner.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                {
                    castles.RemoveAt(i);
                    OnCastleRemoved?.Invoke(this, c);
                }
            }
        }

        /// <summary>
        /// Also used for units found at Init; fires OnUnitAdded once per newly listed unit.
        /// </summary>
        public void AddUnit(Unit unit)
        {
            // Runs before the duplicate check, so even a unit that is already listed can become
            // the active one.
            if (_activeUnit == null)
            {
                ActiveUnit = unit;
            }
            if (units == null)
                units = new List<Unit>();

            // A unit whose GameObject is already listed is ignored, so handlers are not subscribed
            // twice.
            if (units.Where(x => x != null).Any(x => x.gameObject.GetInstanceID() == unit.gameObject.GetInstanceID())) return;

            var player = unit.Player;
            if (player == null || player.gameObject.GetInstanceID() != gameObject.GetInstanceID())
            {
                unit.BaseWorldObject.SetOwner(this);
            }
            units.Add(unit);

            // Reparents the unit under the player's transform, so a later GetComponentsInChildren
            // from Init finds it.
            unit.transform.parent = transform;

            unit.OnDeath += UnitOnDeath;
            OnUnitAdded?.Invoke(unit);
        }

        /// <summary>
        /// Removes only the first match. Null entries are removed as well.
        /// </summary>
        public void RemoveUnit(Unit unit)
        {
            if (units == null)
                units = new List<Unit>();
            // Nulls are removed first, so the loop below never dereferences a null entry.
            units.RemoveAll(x => x == null);
            var j = units.Count;
            for (int i = 0; i < j; i++)
            {
                if (unit != null && units[i].gameObject.GetInstanceID() == unit.gameObject.GetInstanceID())
                {
                    units.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Subscribed to each unit's OnDeath in Awake and AddUnit, so dead units leave the list.
        /// </summary>
        private void UnitOnDeath(Unit unit)
        {
            RemoveUnit(unit);
        }

        public void Lost()
        {
            GameManager.Instance.PlayerLost(this);
        }

        /// <summary>
        /// Skips the check until the GameManager reports IsLoaded, so a player is not judged before
        /// the world is set up.
        /// </summary>
        private void FixedUpdate()
        {
            if (!GameManager.Instance.IsLoaded) return;
            var noCastles = this.castles == null || !this.castles.Any();
            // Counts raw list entries, unlike HasUnits, so a base-defending unit alone keeps the
            // player from losing.
            var noUnits = this.units == null || !this.units.Any();
            if (noCastles && noUnits)
            {
                Lost();
                return;
            }
        }
    }
}
