/*
 * One clickable tile of the hex grid. It holds its coordinates, move cost, walkability and
 * occupant, and tints its outline and fill sprites for walkable, attack-range, spell-range or
 * move-preview states. Mouse handlers either send a click on a highlighted tile to the current
 * unit's MoveTo, or target the occupant from an adjacent tile. That tile is the free neighbour
 * nearest the cursor, previewed while hovering. Hovering an enemy of the current unit schedules a
 * damage tooltip after a delay, and leaving the tile cancels or hides it. The tile also keeps a
 * list of battle unit modifiers.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Cursors;
using Game.World.Players.Units.BattleUnits.Creatures;
using MEC;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.HexGrids
{
    [RequireComponent(typeof(BattleCursorChanger))]
    [System.Serializable]
    public class HexNode : MonoBehaviour
    {
        [HideInInspector] public HexGrid hexGrid;
        public HexCoordinates hexCoordinates;

        /// <summary>
        /// Points a HexNavAgent pays to enter this tile.
        /// </summary>
        public int cost;
        /// <summary>
        /// Cleared while a unit occupies the tile; MarkWalkable never highlights a tile with this
        /// false.
        /// </summary>
        public bool isWalkable;
        /// <summary>
        /// Set through MarkWalkable; a click on a tile with this set moves the current unit here.
        /// </summary>
        [HideInInspector] public bool isMarkedAsWalkable;
        [HideInInspector] public bool isMarkedAsInAttackRange;
        [HideInInspector] public bool isMarkedAsInSpellRange;

        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private SpriteRenderer fillSpriteRenderer;

        public float outlineAlpha;
        public Color outlineColor;

        public Color walkableOutlineColor;

        public Color walkableFillColor;

        public Color inAttackRangeOutlineColor;

        public Color inAttackRangeFillColor;

        public Color inSpellRangeOutlineColor;

        public Color inSpellRangeFillColor;

        /// <summary>
        /// The occupying unit, set and cleared by HexNavAgent's Lock and Unlock.
        /// </summary>
        public BattleUnit battleUnit;

        public Color moveOutlineColor = Color.yellow;

        public Color moveFillColor = Color.yellow;

        [SerializeField] private float showDmgIndicatorDelay = 0.5f;

        private CursorChanger _cursorChanger;

        private Collider2D _collider2D;

        private List<Battle.BattleUnits.Modifiers.BattleUnitModifier> _battleUnitModifiers = new List<Battle.BattleUnits.Modifiers.BattleUnitModifier>();
        /// <summary>
        /// Non-null while a delayed tooltip is pending, which stops ShowDmgIndicator from
        /// scheduling a second one.
        /// </summary>
        private CoroutineHandle? _showDmgIndicatorCorutine;

        private bool _toolTipShown;
        /// <summary>
        /// The neighbour currently previewed by OnMouseOver as the tile to attack from; a click
        /// uses it directly.
        /// </summary>
        private HexNode attackNode;
        public float delayBetweenClicks = 0.5f;
        /// <summary>
        /// Starting at -1 lets the first click through: with a 0.5 delay, -1 + 0.5 = -0.5 is never
        /// later than Time.time.
        /// </summary>
        float lastClick = -1;

        private void Awake()
        {
            _collider2D = GetComponent<Collider2D>();
            // Starts with the plain outline and the fill hidden.
            MarkWalkable(false);

            if (_battleUnitModifiers == null)
            {
                _battleUnitModifiers = new List<Battle.BattleUnits.Modifiers.BattleUnitModifier>();
            }
        }


        public bool ContainsPoint(Vector2 point)
        {
            return _collider2D.OverlapPoint(point);
        }

        private void OnMouseUp()
        {
            // Clicks over UI are ignored, as are clicks too soon after the last accepted one: last
            // click 10.0, delay 0.5, click at 10.3 gives 10.5 > 10.3, so it is ignored.
            if (EventSystem.current.IsPointerOverGameObject() || lastClick + delayBetweenClicks > Time.time)
            {
                return;
            }
            lastClick = Time.time;

            // Moving takes priority over targeting when the tile is highlighted as walkable.
            if (isMarkedAsWalkable)
            {
                MonoBehaviourSingleton<BattleManager>.Instance.current.MoveTo(this);
                return;
            }

            if (!isMarkedAsInSpellRange && battleUnit != null)
            {
                if(attackNode != null) {
                    battleUnit.SelectAsTarget(attackNode);
                } else {
                    Creature currentCreature = null;
                    if (MonoBehaviourSingleton<BattleManager>.Instance.current is Creature) {
                        currentCreature = MonoBehaviourSingleton<BattleManager>.Instance.current as Creature;
                    }
                
                    Vector3 mousePos = MonoBehaviourSingleton<GameManager>.Instance.CurrentCamera.ScreenToWorldPoint(Input.mousePosition);
                    // Candidates are free walkable neighbours or the neighbour holding the current
                    // creature, so an adjacent attacker can strike without moving. The one nearest
                    // the cursor wins, and it is null when none qualify.
                    HexNode moveToNode = 
                        GetNeighbours()
                            .Where(x => (x.isWalkable && x.battleUnit == null) || (x.battleUnit != null && currentCreature != null && x.battleUnit.GetInstanceID() == currentCreature.GetInstanceID())).OrderBy(x => Vector3.Distance(mousePos, x.transform.position)).FirstOrDefault();
                    battleUnit.SelectAsTarget(moveToNode);
                }
            }
        }

        private void OnMouseEnter()
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (battleUnit != null)
            {
                battleUnit.Higlight(true);

                CreatureCountIndicator creatureCountIndicator = battleUnit.GetComponentInChildren<CreatureCountIndicator>();

                if (creatureCountIndicator != null)
                {
                    creatureCountIndicator.PushToTop();
                }

                // A tooltip only starts if none is showing; ShowDmgIndicator also requires the
                // creature to be an enemy of the current unit.
                if (!_toolTipShown)
                {
                    if (battleUnit as Creature is { } creature)
                    {
                        ShowDmgIndicator(this.transform.position, creature);
                    }
                }
            }

            if (isMarkedAsWalkable)
            {
                MarkMove(true);
            }
        }

        private void ShowDmgIndicator(Vector3 position, Creature creature)
        {
            // Scheduling is skipped over UI, while one is pending or shown, for non-creatures and
            // for anything not hostile to the current unit.
            if (EventSystem.current.IsPointerOverGameObject() ||
                    _showDmgIndicatorCorutine.HasValue ||
                    _toolTipShown ||
                    creature == null ||
                    !creature.IsEnemyTo(MonoBehaviourSingleton<BattleManager>.Instance.current))
            {
                return;
            }

            _showDmgIndicatorCorutine = Timing.RunCoroutine(_ShowDmgIndicator(this.transform.position, creature));
        }

        /// <summary>
        /// After the delay the tooltip is shown and the handle cleared, so a later hover can
        /// schedule again.
        /// </summary>
        private IEnumerator<float> _ShowDmgIndicator(Vector3 position, Creature creature)
        {
            yield return Timing.WaitForSeconds(showDmgIndicatorDelay);
            ToolTipManager.Instance.ShowDamageIndicator(position, creature, true);
            _toolTipShown = true;
            _showDmgIndicatorCorutine = null;
        }

        private void OnMouseExit()
        {
            if (battleUnit != null)
            {
                battleUnit.Higlight(false);

                CreatureCountIndicator creatureCountIndicator = battleUnit.GetComponentInChildren<CreatureCountIndicator>();

                if (creatureCountIndicator != null)
                {
                    creatureCountIndicator.PushBack();
                }
            }

            // Cancels a tooltip still waiting out its delay so it does not appear after the cursor
            // has left.
            if (_showDmgIndicatorCorutine != null)
            {
                Timing.KillCoroutines(_showDmgIndicatorCorutine.Value);
                _showDmgIndicatorCorutine = null;
            }

            if (_toolTipShown)
            {
                ToolTipManager.Instance.Hide(true);
                _toolTipShown = false;
            }
            if (attackNode != null) {
                attackNode.MarkMove(false);
                attackNode = null;
            }
            // MarkMove(false) re-runs MarkWalkable, restoring the walkable tint in place of the
            // move preview.
            if (isMarkedAsWalkable)
            {
                MarkMove(false);
            }
        }

        /// <summary>
        /// Runs every frame while hovered, so the attack preview is cleared and reselected each
        /// frame as the cursor moves. A right click shows the occupant's creature info instead of
        /// scheduling the damage tooltip.
        /// </summary>
        private void OnMouseOver()
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (Input.GetMouseButtonDown(1))
            {
                ToolTipManager.Instance.ShowCreatureOnMap(transform.position, battleUnit as Creature, true, 0);
            }
            else if (!_toolTipShown && 
                battleUnit != null &&
                MonoBehaviourSingleton<BattleManager>.Instance.current != null &&
                battleUnit.IsEnemyTo(MonoBehaviourSingleton<BattleManager>.Instance.current))
            {
                ShowDmgIndicator(this.transform.position, battleUnit as Creature);
            }

            Creature currentCreature = null;
            if (MonoBehaviourSingleton<BattleManager>.Instance.current is Creature) {
                currentCreature = MonoBehaviourSingleton<BattleManager>.Instance.current as Creature;
            }
            if (battleUnit != null) battleUnit.Higlight(true);

            if (attackNode != null) {
                attackNode.MarkMove(false);
                attackNode = null;
            }

            if (battleUnit != null && currentCreature != null && currentCreature.IsEnemyTo(battleUnit)) {
                // An approach tile is previewed when the target is in melee range or out of attack
                // range; a target in attack range but not melee range gets no preview.
                if (currentCreature.IsTargetInMeleeRange(battleUnit) || !currentCreature.IsTargetInAttackRange(battleUnit)) {
                    Vector3 mousePos = MonoBehaviourSingleton<GameManager>.Instance.CurrentCamera.ScreenToWorldPoint(Input.mousePosition);
                    HexNode moveToNode = 
                            GetNeighbours()
                                .Where(x => (x.isWalkable && x.battleUnit == null) || (x.battleUnit != null && currentCreature != null && x.battleUnit.GetInstanceID() == currentCreature.GetInstanceID())).OrderBy(x => Vector2.Distance(mousePos, x.transform.position)).FirstOrDefault();
                    if (moveToNode != null) {

                        if (attackNode != null) attackNode.MarkMove(false);
                        attackNode = moveToNode;
                        moveToNode.MarkMove(true);
                }
            }
            }
        }

        /// <summary>
        /// Coordinates the grid returns null for are dropped, so tiles at the edge return fewer
        /// neighbours.
        /// </summary>
        public List<HexNode> GetNeighbours()
        {
            List<HexNode> neighbours = new List<HexNode>();
            foreach (HexCoordinates coordinates in HexagonMath.GetNeighbours(hexCoordinates))
            {
                HexNode result = hexGrid[coordinates];

                if (result != null)
                {
                    neighbours.Add(result);
                }
            }

            return neighbours;
        }

        public void MarkWalkable(bool walkable)
        {
            isMarkedAsWalkable = walkable;

            if (!isWalkable)
            {
                isMarkedAsWalkable = false;
            }

            if (isMarkedAsWalkable)
            {
                spriteRenderer.color = walkableOutlineColor;
                fillSpriteRenderer.gameObject.SetActive(true);
                fillSpriteRenderer.color = walkableFillColor;
            }
            else
            {
                spriteRenderer.color = outlineColor;
                fillSpriteRenderer.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Showing the preview only recolours. Clearing it reapplies MarkWalkable with the current
        /// flag, which restores either the walkable or the plain outline.
        /// </summary>
        public void MarkMove(bool walkable)
        {

            if (walkable)
            {
                spriteRenderer.color = moveOutlineColor;
                fillSpriteRenderer.gameObject.SetActive(true);
                fillSpriteRenderer.color = moveFillColor;
            }
            else
            {
                MarkWalkable(isMarkedAsWalkable);
            }
        }

        public void MarkAttackRange(bool inAttackRange)
        {
            isMarkedAsInAttackRange = inAttackRange;

            if (isMarkedAsInAttackRange)
            {
                spriteRenderer.color = inAttackRangeOutlineColor;
                fillSpriteRenderer.gameObject.SetActive(true);
                fillSpriteRenderer.color = inAttackRangeFillColor;
            }
            else
            {
                spriteRenderer.color = outlineColor;
                fillSpriteRenderer.gameObject.SetActive(false);
            }
        }

        public void MarkSpellRange(bool inSpellRange)
        {
            isMarkedAsInSpellRange = inSpellRange;

            if (isMarkedAsInSpellRange)
            {
                spriteRenderer.color = inSpellRangeOutlineColor;
                fillSpriteRenderer.gameObject.SetActive(true);
                fillSpriteRenderer.color = inSpellRangeFillColor;
            }
            else
            {
                spriteRenderer.color = outlineColor;
                fillSpriteRenderer.gameObject.SetActive(false);
            }


        }
        /// <summary>
        /// Leaves the outline alone while any highlight is active, so a new outlineColor never
        /// overwrites a highlight.
        /// </summary>
        public void UpdateOutlineColor()
        {
            if (isMarkedAsWalkable || isMarkedAsInAttackRange || isMarkedAsInSpellRange)
            {
                return;
            }

            spriteRenderer.color = outlineColor;
        }

        public void AddModifier(Battle.BattleUnits.Modifiers.BattleUnitModifier modifier)
        {
            _battleUnitModifiers.Add(modifier);
        }

        public void RemoveModifier(Battle.BattleUnits.Modifiers.BattleUnitModifier modifier)
        {
            _battleUnitModifiers.Remove(modifier);
        }

        /// <summary>
        /// Returns the live list, so changes through it affect this tile.
        /// </summary>
        public List<Battle.BattleUnits.Modifiers.BattleUnitModifier> GetModifiers()
        {
            return this._battleUnitModifiers;
        }
    }
}
