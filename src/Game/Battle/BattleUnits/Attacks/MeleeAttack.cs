/*
 * A melee attack adds nothing to the fields of BaseAttack.
 */
using System;

namespace Game.Battle.BattleUnits.Attacks
{
    [Serializable]
    public class MeleeAttack : BaseAttack
    {
    }
}
