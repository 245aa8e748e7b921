/*
 * Extends the base position and active record with a world object's Id, its owner's team number
 * and the Id of the unit guarding it, and restores them in that order. Ownership is stored as a
 * team number, not a player reference. On load the owner is therefore the first player in
 * GameManager.players with that team, or the neutral player if none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.World;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class BaseWorldObjectSaveItemData : SaveItemData
    {
        public Guid baseWorldObjectId;
        public int playerTeamId;
        public Guid? guardedById;

        public void Save(SaveItem saveItem, BaseWorldObject baseWorldObject)
        {
            Save(saveItem, baseWorldObject.gameObject);
            
            this.baseWorldObjectId = baseWorldObject.Id;

            Player owner = baseWorldObject.GetOwner();
            // An object with no owner is saved under the neutral player's team, so on load it goes
            // to whichever player first has that team.
            if (owner == null)
            {
                owner = GameManager.Instance.neutralPlayer;
            }
            playerTeamId = owner.playerData.team;

            if (baseWorldObject.guardedBy != null)
            {
                guardedById = baseWorldObject.guardedBy.Id;
            }
            else
            {
                guardedById = null;
            }
        }

        public virtual void LoadGuardedBy(BaseWorldObject baseWorldObject, Dictionary<Guid, Unit> units)
        {
            // The link is cleared if no guard id was saved, if the dictionary is null, or if the
            // guard's unit is not in the dictionary yet.
            if (guardedById != null && units != null && units.TryGetValue(guardedById.Value, out var unit))
            {
                baseWorldObject.guardedBy = unit;
            }
            else
            {
                baseWorldObject.guardedBy = null;
            }
        }

        public void Load(BaseWorldObject baseWorldObject, Dictionary<Guid, Unit> units)
        {
            // The base load runs first and restores position, active state and the SaveItem id
            // before the world-object fields are set.
            Load(baseWorldObject.gameObject);
            
            baseWorldObject.Id = this.baseWorldObjectId;

            // If several players share the saved team, the first in the list wins; if none does,
            // the neutral player is used.
            Player player = GameManager.Instance.players.FirstOrDefault(x => x.playerData.team == playerTeamId);
            if (player != null)
            {
                baseWorldObject.SetOwner(player);
            }
            else
            {
                baseWorldObject.SetOwner(GameManager.Instance.neutralPlayer);
            }
            
            LoadGuardedBy(baseWorldObject, units);
        }
    }
}
