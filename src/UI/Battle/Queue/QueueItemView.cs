/*
 * Renders one slot of the battle queue as either a round number or a unit. A unit slot shows the
 * unit's icon, team color, a tier or hero marker, and a count that is the creature count or the
 * hero's mana. The two Init overloads each switch the shared elements into their own mode, and a
 * null unit hides the slot entirely. While a unit is bound, FixedUpdate keeps the count and mana
 * bar current and hovering the slot toggles the unit's highlight.
 */
using Game.Battle.BattleUnits;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Battle.Queue
{
    public class QueueItemView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Unit bound to this slot; null when the slot shows a round, which disables both hover
        /// highlighting and the per-tick refresh.
        /// </summary>
        private BattleUnit _battleUnit;

        public TextMeshProUGUI roundText;
        
        public Image icon;
        public Image bgImage;
        public GameObject spellButton;
        public Image tierImage;
        public Image unitsCountBg;
        public Image manaFill;
        public TextMeshProUGUI unitsCountText;
        
        public Sprite tier1Indicator;
        public Sprite tier2Indicator;
        public Sprite tier3Indicator;
        public Sprite tier4Indicator;
        public Sprite heroIndicator;

        public Sprite roundBackgroundSprite;
        public Sprite unitBackgroundSprite;

        /// <summary>
        /// Switches the slot to round-marker mode: shows the round number, hides every unit element
        /// and drops the bound unit.
        /// </summary>
        public void Init(int round)
        {
            if (roundText != null)
            {
                roundText.gameObject.SetActive(true);
                roundText.text = round.ToString();
            }
            icon.gameObject.SetActive(false);
            if (tierImage != null) tierImage.gameObject.SetActive(false);
            if (unitsCountBg != null) unitsCountBg.gameObject.SetActive(false);
            if (manaFill != null) manaFill.gameObject.SetActive(false);
            if (unitsCountText != null) unitsCountText.gameObject.SetActive(false);
            
            if (bgImage != null)
            {
                bgImage.sprite = roundBackgroundSprite;
            }
            
            bgImage.color = Color.white;

            // Clearing the unit stops FixedUpdate refreshes and hover highlighting for this slot.
            _battleUnit = null;
        }
        
        public void Init(BattleUnit battleUnit)
        {
            // The previous unit's highlight is turned off first, so a slot rebound while the
            // pointer is over it does not leave the old unit highlighted.
            if (_battleUnit != null) _battleUnit.Higlight(false);
            
            // A null unit hides the whole slot; the queue view uses this for slots it has no unit
            // for.
            if (battleUnit == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (bgImage != null)
            {
                bgImage.sprite = unitBackgroundSprite;
            }
            
            if (roundText != null)
            {
                roundText.gameObject.SetActive(false);
            }
            
            _battleUnit = battleUnit;
            
            gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            
            icon.sprite = battleUnit.Icon;
            bgImage.color = battleUnit.TeamColor;

            // The spell button is shown only when the bound unit is a hero.
            if (spellButton != null)
            {
                if (_battleUnit is Hero) spellButton.SetActive(true);
                else spellButton.SetActive(false);
            }

            // Creatures and heroes fill the tier, count and mana elements differently; any other
            // kind of BattleUnit gets only its icon and team color set here.
            switch (battleUnit)
            {
                case Creature creature:
                    InitCreatureValues(creature);
                    break;
                case Hero hero:
                    InitHeroValues(hero);
                    break;
            }
        }

        /// <summary>
        /// Heroes reuse the unit-count text to show current mana and the tier image to show the
        /// hero marker. The mana bar and mana text appear only when the hero has a spell caster.
        /// </summary>
        private void InitHeroValues(Hero hero)
        {
            if (unitsCountBg != null) unitsCountBg.gameObject.SetActive(true);
            if (manaFill != null && hero.SpellCaster != null)
            {
                manaFill.gameObject.SetActive(true);
               manaFill.fillAmount = hero.SpellCaster.mana / hero.SpellCaster.maxMana;
            }
            if (tierImage != null)
            {
                tierImage.gameObject.SetActive(true);
                tierImage.sprite = heroIndicator;
            }
            if (unitsCountText != null && hero.SpellCaster != null)
            {
                unitsCountText.gameObject.SetActive(true);
                unitsCountText.text = hero.SpellCaster.mana.ToString();
            }
        }

        /// <summary>
        /// Picks the tier sprite from the creature's tier; a tier outside the four cases keeps the
        /// sprite the image already had. The mana bar is hidden because creatures show their unit
        /// count instead.
        /// </summary>
        private void InitCreatureValues(Creature creature)
        {
            if (tierImage != null)
            {
                tierImage.gameObject.SetActive(true);
                switch (creature.creatureData.tier)
                {
                    case CreatureTier.Tier1:
                        tierImage.sprite = tier1Indicator;
                        break;
                    case CreatureTier.Tier2:
                        tierImage.sprite = tier2Indicator;
                        break;
                    case CreatureTier.Tier3:
                        tierImage.sprite = tier3Indicator;
                        break;
                    case CreatureTier.Tier4:
                        tierImage.sprite = tier4Indicator;
                        break;
                }
            }
                
            if (unitsCountBg != null) unitsCountBg.gameObject.SetActive(true);
            if (manaFill != null) manaFill.gameObject.SetActive(false);
            if (unitsCountText != null)
            {
                unitsCountText.gameObject.SetActive(true);
                unitsCountText.text = creature.count.ToString();
            }
        }

        /// <summary>
        /// Refreshes every physics tick so changes to a creature's count or a hero's mana appear
        /// without calling Init again; only the count text and mana fill update here, not the icon
        /// or the tier.
        /// </summary>
        private void FixedUpdate()
        {
            if (_battleUnit == null) return;

            switch (_battleUnit)
            {
                case Creature creature:
                    if (unitsCountText != null) unitsCountText.text = creature.count.ToString();
                    break;
                case Hero hero:
                    if (manaFill != null && hero.SpellCaster != null) manaFill.fillAmount = hero.SpellCaster.mana / hero.SpellCaster.maxMana;
                    if (unitsCountText != null && hero.SpellCaster != null) unitsCountText.text = hero.SpellCaster.mana.ToString();
                    break;
            }
        }


        /// <summary>
        /// Slots showing a round marker have no bound unit, so hovering them does nothing.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_battleUnit == null) return;
            _battleUnit.Higlight(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_battleUnit == null) return;
            _battleUnit.Higlight(false);
        }
    }
}
