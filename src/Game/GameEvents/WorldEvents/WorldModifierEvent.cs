/*
 * Empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
    public class WorldModifierEvent : MonoBehaviour
    {
    }
}
