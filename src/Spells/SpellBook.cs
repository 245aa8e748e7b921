/*
 * Holds a serialized list of spells as a creatable asset and keeps the SpellCaster handed to Init.
 */
using System.Collections.Generic;
using Testowe.Spele;
using UnityEngine;

namespace Spells
{
	[CreateAssetMenu(fileName = "SpellBook", menuName = "ScriptableObjects/Spells/SpellBook")]
	public class SpellBook : ScriptableObject
	{
		public List<Prefabs.Spells.Scripts.Spell> spells;
		private SpellCaster spellCaster;

		public void Init(SpellCaster spellCaster)
		{
			this.spellCaster = spellCaster;
		}
	}
}
