/*
 * Serializable set of sound clips a battle unit plays when it attacks, is hit or moves.
 */
using System;
using UnityEngine;

namespace Game.Battle.BattleUnits.Data
{
    [Serializable]
    public class BattleUnitAudioData
    {
        #region fields

        public AudioClip attack;
        public AudioClip hit;
        public AudioClip move;

        #endregion
    }
}
