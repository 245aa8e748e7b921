/*
 * Serializable UnityEvent subclasses let world-object mouse and ownership events be wired up in
 * the Unity inspector. The click events pass the acting Player, the owner-set event passes one
 * Player, and the owner-changed event carries two Player arguments.
 */
using Game.World.GameManagers;
using Game.World.Players;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.World
{
    [Serializable]
    public class BaseWorldObjectOnMouseEnter : UnityEvent { }

    [Serializable]
    public class BaseWorldObjectOnMouseExit : UnityEvent { }

    [Serializable]
    public class BaseWorldObjectOnMouseUp : UnityEvent<Player> { }

    [Serializable]
    public class BaseWorldObjectOnMouseRightUp : UnityEvent<Player> { }

    [Serializable]
    public class BaseWorldObjectOnMouseRightDown : UnityEvent<Player> { }

    [Serializable]
    public class BaseWorldObjectOwnerChanged : UnityEvent<Player, Player> { }

    [Serializable]
    public class BaseWorldObjectOwnerSetOnStart : UnityEvent<Player> { }
}
