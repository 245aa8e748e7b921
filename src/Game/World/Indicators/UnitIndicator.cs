/*
 * Draws a marker over a unit, coloured by the unit's relation to the player whose turn it is, and
 * bobs it up and down along an animation curve. On each physics step, the settings decide whether
 * all units, only the turn player's active unit, or no units show the marker. Markers on units of
 * neutral players deactivate themselves. The renderer's colour is written only when the colour
 * changes.
 */
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.World.Indicators
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class UnitIndicator : MonoBehaviour
    {
        [SerializeField] private Color activeColor = Color.cyan;
        [SerializeField] private Color allayColor = Color.green;
        [SerializeField] private Color enemyColor = Color.red;
        [SerializeField] private Color neutralColor = Color.yellow;
        
        [SerializeField] private AnimationCurve animationCurve;
        [SerializeField] private float animationHeight = 0.25f;
        
        private Unit _unit;
        private SpriteRenderer _spriteRenderer;
        
        private Color _currentColor = Color.white;
        /// <summary>
        /// The marker's initial local height, to which the bobbing offset is added.
        /// </summary>
        private float baseYOffset;

        private void Awake()
        {
            _unit = GetComponentInParent<Unit>();
            _spriteRenderer = GetComponent<SpriteRenderer>();
            baseYOffset = transform.localPosition.y;
        }

        private void FixedUpdate()
        {
            // Deactivating stops further FixedUpdate calls, but the rest of this step still runs.
            if (_unit.Player != null && _unit.Player.playerData.isNeutral)
            {
                gameObject.SetActive(false);
            }

            // Any setting outside the three handled values throws ArgumentOutOfRangeException.
            switch (DradariaSettings.SettingsManager.Settings.unitIndicatorType)
            {
                case UnitIndicatorType.Active:
                    if (IsCurrentUnit())
                    {
                        Render();
                    }
                    else if (_spriteRenderer.enabled)
                    {
                        _spriteRenderer.enabled = false;
                    }
                    break;
                case UnitIndicatorType.Units:
                    Render();
                    break;
                case UnitIndicatorType.None:
                    if (_spriteRenderer.enabled)
                    {
                        _spriteRenderer.enabled = false;
                    }

                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private void Render()
        {
            if (_spriteRenderer.enabled == false)
            {
                _spriteRenderer.enabled = true;
            }
            SetColor();
            Animate();
        }

        private void SetColor()
        {
            var color = GetColor();
            // Caching the last colour avoids assigning the same colour to the renderer on every
            // step.
            if (color != _currentColor)
            {
                _spriteRenderer.color = color;
                _currentColor = color;
            }
        }

        private void Animate()
        {
            // The curve is sampled at Time.time modulo animationCurve.length, which is the curve's
            // key count. With three keys at 7.5 s it samples at 1.5, and a curve value of 0.8
            // there raises the marker 0.2 above baseYOffset.
            var yPosition = baseYOffset + animationCurve.Evaluate(Time.time % animationCurve.length) * animationHeight;
            transform.localPosition = new Vector3(transform.localPosition.x, yPosition, transform.localPosition.z);
        }

        /// <summary>
        /// A missing unit deactivates the marker. Otherwise the unit matches when its GameObject
        /// instance ID equals that of the current player's active unit.
        /// </summary>
        private bool IsCurrentUnit()
        {
            if (_unit == null)
            {
                gameObject.SetActive(false);
                return false;
            }
            var currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (currentPlayer.ActiveUnit == null)
            {
                return false;
            }
            return _unit.gameObject.GetInstanceID() == currentPlayer.ActiveUnit.gameObject.GetInstanceID();
        }

        /// <summary>
        /// The order of priority is active unit, then same team, then enemy according to IsEnemyTo.
        /// Anything else gets neutralColor.
        /// </summary>
        private Color GetColor()
        {
            var currentPlayer = TurnManager.Instance.GetCurrentPlayer();
            if (IsCurrentUnit())
            {
                return activeColor;
            }
            if (_unit.Player.playerData.team == currentPlayer.playerData.team)
            {
                return allayColor;
            }
            if (_unit.IsEnemyTo(currentPlayer))
            {
                return enemyColor;
            }
            return neutralColor;
        }
    }
}
