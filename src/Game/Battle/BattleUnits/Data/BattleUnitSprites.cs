/*
 * Serializable pair of sprites for a unit: a small icon and the full unit sprite.
 */
using System;
using UnityEngine;

namespace Game.Battle.BattleUnits.Data
{
    [Serializable]
    public class BattleUnitSprites
    {
        #region fields

        public Sprite icon;
        public Sprite unitSprite;

        #endregion
    }
}
