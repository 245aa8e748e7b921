/*
 * Turn action with no data of its own and no target object.
 */
using System;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiBuyCreatures : SiTurnAction
    {
        public override GameObject Target { get => null; }
    }
}
