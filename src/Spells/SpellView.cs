/*
 * Binds one spell to a UI entry. Init stores the spell, caster, book view and cast-permission
 * delegate, fills in the name, sprite and mana cost, and sets the button state. Cast hands the
 * spell to the caster, then closes the book and hides any tooltip. ShowTooltip shows the spell's
 * details. Init must run before Cast or ShowTooltip, because both read the stored fields.
 */
using Prefabs.Spells.Scripts;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Testowe;
using Testowe.Spele;
using TMPro;
using Utils.Extensions;

namespace Spells
{
	public class SpellView : MonoBehaviour
	{
		public MultiImageButton multiImageButton;
		public Image image;
		public TextMeshProUGUI cost;
		public TextMeshProUGUI spellName;
		
		private Spell spell;
		private SpellCaster spellCaster;
		private SpellBookView spellBookView;
		private CanCastDelegate _canCast;
		public void Init(Spell spell, SpellCaster spellCaster, SpellBookView spellBookView, CanCastDelegate canCast)
		{
			Button bt = GetComponent<Button>();
			_canCast = canCast;
			if (bt != null)
			{
				// The button is enabled only when the spell is not blocked, the delegate allows
				// casting, and the caster accepts this spell. The state is set once here and is
				// not refreshed later.
				bt.interactable = !spell.isBlocked && _canCast() && spellCaster.CanCast(spell);
			}

			if (multiImageButton != null)
			{
				multiImageButton.interactable = !spell.isBlocked && _canCast() && spellCaster.CanCast(spell);
			}
			
			
			this.spell = spell;
			spellName.text = spell.spellName.Translate();
			image.sprite = spell.sprite;
			this.spellCaster = spellCaster;
			this.spellBookView = spellBookView;
			if (cost != null)
			{
				cost.text = spell.manaCost.ToString();
			}
		}

		public void Cast()
		{
			// The delegate is checked again on click, because conditions may have changed since
			// Init set the button state.
			if (!_canCast())
			{
				return;
			}
			spellCaster.Cast(spell, _canCast);
			spellBookView.Close();
			ToolTipManager.Instance.Hide(true);
		}
		
		public void ShowTooltip(Vector3 position, float height)
		{
			ToolTipManager.Instance.ShowSpell(position, spell, height);
		}
	}
}
