/*
 * Holds a resource bundle that is added to the AI player on the action's turn; it has no target.
 */
using System;
using Doozy.Engine.Attributes;
using Game.World.Items.Resources;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiAddResources : SiTurnAction
    {
        public ResourceInventory resourceInventory;
        
        public override GameObject Target { get => null; }
    }
}
