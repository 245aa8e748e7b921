/*
 * Draws the stack-size badge under a creature. It shows a melee or ranged icon, the current count,
 * and a background that reflects positive and negative modifiers. Start binds to the Creature in
 * the parent hierarchy and removes the badge when there is none. FixedUpdate then refreshes the
 * count text and background every physics step and hides the badge once the stack is empty.
 * PushToTop and PushBack shift its sorting orders so it can be drawn over or under neighbouring
 * sprites, and disabling always restores the back order.
 */
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using Game.Tips;
using Game.World.GameObjectStatistics;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.World.Players.Units.BattleUnits.Creatures
{
    public class CreatureCountIndicator : MonoBehaviour
    {
        private Creature _creature;

        [SerializeField] private SpriteRenderer backGround;
        [SerializeField] private SpriteRenderer creatureType;
        [SerializeField] private TextMeshPro countText;
        [SerializeField] private Sprite meleeSprite;
        [SerializeField] private Sprite rangedSprite;
        [SerializeField] private Sprite normalBackGround;
        [SerializeField] private Sprite positiveBackGround;
        [SerializeField] private Sprite negativeBackGround;
        [SerializeField] private Sprite positiveNegativeBackGround;

        void Start()
        {
            _creature = GetComponentInParent<Creature>();

            if (_creature == null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            if (creatureType != null)
            {
                // Reads the data's base statistics, not the live ones. A missing AttackRange
                // counts as 1, so only a range above 1 selects the ranged icon.
                creatureType.sprite = ((_creature.creatureData.baseStatistics[GameObjectStatistics.StatisticsType.AttackRange]?.value ?? 1) > 1f ? rangedSprite : meleeSprite);
            }
            
            SetBackground();
        }

        void FixedUpdate()
        {
            // Once hidden, FixedUpdate no longer runs on this object, so the badge does not
            // reappear on its own if the count rises again.
            if (_creature == null || _creature.count == 0)
            {
                gameObject.SetActive(false);
                return;
            }

            countText.text = _creature.count.ToString();

            SetBackground();
        }

        /// <summary>
        /// The count text goes one order above the background and icon so the number stays readable
        /// on top.
        /// </summary>
        public void PushToTop()
        {
            if (backGround != null)
            {
                backGround.sortingOrder = 1;
            }

            if (creatureType != null)
            {
                creatureType.sortingOrder = 1;
            }

            if (countText != null)
            {
                SortingGroup sortingGroup = countText.GetComponent<SortingGroup>();

                if (sortingGroup != null)
                {
                    sortingGroup.sortingOrder = 2;
                }
            }
        }

        public void PushBack()
        {
            if (backGround != null)
            {
                backGround.sortingOrder = -1;
            }

            if (creatureType != null)
            {
                creatureType.sortingOrder = -1;
            }

            if (countText != null)
            {
                SortingGroup sortingGroup = countText.GetComponent<SortingGroup>();

                if (sortingGroup != null)
                {
                    sortingGroup.sortingOrder = 0;
                }
            }
        }

        /// <summary>
        /// Restores the back sorting order so a badge disabled while raised does not stay on top.
        /// </summary>
        private void OnDisable()
        {
            PushBack();
        }

        /// <summary>
        /// Picks one of four backgrounds: both kinds of modifier, only positive, only negative, or
        /// none. GetModifiers builds a fresh list on each call, and this runs on every FixedUpdate.
        /// </summary>
        private void SetBackground()
        {
            bool hasPositive = _creature.GetModifiers().Any(x =>
                x.battleUnitModifierType == BattleUnitModifierType.Positive);
            bool hasNegative = _creature.GetModifiers().Any(x =>
                x.battleUnitModifierType == BattleUnitModifierType.Negative);

            if (hasPositive && hasNegative)
            {
                SetBackground(positiveNegativeBackGround);
            }
            else
            {
                if (hasPositive)
                {
                    SetBackground(positiveBackGround);
                }
                else
                {
                    if (hasNegative)
                    {
                        SetBackground(negativeBackGround);
                    }
                    else
                    {
                        SetBackground(normalBackGround);
                    }
                }
            }
        }

        private void SetBackground(Sprite sprite)
        {
            // A null sprite leaves the current background unchanged, so an unassigned variant
            // keeps the previous look.
            if (sprite != null)
            {
                backGround.sprite = sprite;
            }
        }
    }
}
