/*
 * Sets the cursor for a unit on the world map relative to the player whose turn it is: attack for
 * an enemy, self for that player's active unit, and trade for any other unit.
 */
using Game.World;
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Cursors
{
    [RequireComponent(typeof(Unit))]
    public class UnitCursorChanger : CursorChanger
    {

        [SerializeField] private Texture2D attack;
        [SerializeField] private Texture2D trade;
        [SerializeField] private Texture2D self;
        private Unit _unit;

        protected override void Start()
        {
            base.Start();
            overrideTexture += OverrideTexture;
            _unit = GetComponent<Unit>();
            // baseWorldObject is filled in by the base Awake, which runs before Start. These
            // listeners route the world object's and its Interactable's hover events to the same
            // enter and exit handlers.
            baseWorldObject.mouseEnter.AddListener(OnMouseEnter); 
            baseWorldObject.mouseExit.AddListener(OnMouseExit);
            baseWorldObject.Interactable.mouseEnterEvent.AddListener(OnMouseEnter);
            baseWorldObject.Interactable.mouseLeaveEvent.AddListener(OnMouseExit);
        }

        private Texture2D OverrideTexture()
        {
            World.Players.Player currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (_unit.IsEnemyTo(currentPlayer))
            {
                return attack;
            }
            // Instance IDs tell whether the active unit is this very unit object.
            if (currentPlayer.ActiveUnit != null && currentPlayer.ActiveUnit.GetInstanceID() == _unit.GetInstanceID())
            {
                return self;
            }
            return trade;
        }
    }
}
