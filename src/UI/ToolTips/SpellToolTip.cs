/*
 * Builds the spell tooltip. Title, sprite and mana cost come straight from the Spell, while
 * description placeholders are filled with the duration and with damage computed for a caster
 * chosen from the battle state. Because GetSpellCaster reads BattleManager's current unit,
 * attacker and defender, Show needs a battle to be set up.
 */
using System;
using Game.Battle;
using Game.World.Players.Units.BattleUnits.Heroes;
using Prefabs.Spells.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;
using Testowe.Spele;

namespace UI.ToolTips
{
    public class SpellToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        [SerializeField] protected TextMeshProUGUI manaCost;
        public override ToolTipType ToolTipType => ToolTipType.Spell;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            Spell data = item as Spell;

            // A non-Spell item returns before anything is changed or shown.
            if (data == null)
            {
                return;
            }

            SpellCaster spellCaster = GetSpellCaster();
            
            title.text = data.spellName.Translate();
            image.sprite = data.sprite;
            manaCost.text = data.manaCost.ToString();
            // Damage values are floored, so a GetDamage of 12.7 shows as 12. Substitution happens
            // before the base Show translates the text, so the translation sees the filled-in
            // string.
            string description = data.description.Replace("{duration}", data.duration.ToString())
                .Replace("{damage}", Mathf.FloorToInt(data.GetDamage(spellCaster)).ToString())
                .Replace("{extraDamage}", Mathf.FloorToInt(data.GetExtraDamage(spellCaster)).ToString());

            base.Show(position, description, height);
        }

        /// <summary>
        /// Prefers a human caster. That is the current unit's hero, or its side's hero, if it belongs
        /// to a human player, else the attacker's hero, or the defender's when the attacker is AI or neutral too.
        /// </summary>
        private SpellCaster GetSpellCaster()
        {
            Hero defenderHero = BattleManager.Instance.current as Hero;

            // Matches only when the current unit is a Hero whose player is neither AI nor neutral;
            // a non-hero current unit falls through to the checks below.
            if (defenderHero is { Player: { playerData: { isAi: false, isNeutral: false } } })
            {
                return defenderHero.SpellCaster;
            }

            Hero attackerHero = BattleManager.Instance.attacker.hero;
            var currentPlayer = BattleManager.Instance.current.Player;
            if (currentPlayer.playerData.isAi || currentPlayer.playerData.isNeutral)
            {
                currentPlayer = BattleManager.Instance.attacker.Player;
                if (currentPlayer.playerData.isAi || currentPlayer.playerData.isNeutral)
                {
                    attackerHero = BattleManager.Instance.defender.hero;
                }
            }
            else if (currentPlayer != BattleManager.Instance.attacker.Player)
            {
                attackerHero = BattleManager.Instance.defender.hero;
            }

            return attackerHero.SpellCaster;
        }
    }
}
