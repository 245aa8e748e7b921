/*
 * Save component that sits beside a Player and passes the cached Player to PlayerSaveItemData. Its
 * Load takes the list of world objects so quest objectives can be rebound to their targets by Id.
 * It does not override the one-argument Load, so that call uses SaveItem's Load, which restores
 * only id, position and active state.
 */
using System;
using System.Collections.Generic;
using FoW;
using Game.World;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.LoseConditions;
using Game.World.Players.Units;
using Game.World.Quests;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable, RequireComponent(typeof(Player))]
    public class PlayerSaveItem : SaveItem
    {
        private Player _player;
        public Player Player
        {
            get
            {
                if (_player == null)
                {
                    _player = GetComponent<Player>();
                }

                return _player;
            }
        }

        /// <summary>
        /// Data of any other type is ignored, so nothing is restored.
        /// </summary>
        public void Load(SaveItemData saveItemData, List<BaseWorldObject> baseWorldObjects)
        {
            if (saveItemData is PlayerSaveItemData data)
            {
                data.Load(Player, baseWorldObjects);
            }
        }

        public override SaveItemData Save()
        {
            var saveItemData = new PlayerSaveItemData();
            saveItemData.Save(this, Player);

            return saveItemData;
        }
    }
}
