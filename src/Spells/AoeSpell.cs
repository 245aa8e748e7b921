/*
 * Declares a spell asset type that adds nothing to its base Spell.
 */
using UnityEngine;

namespace Spells
{
	[CreateAssetMenu(fileName = "AoeSpell", menuName = "ScriptableObjects/Spells/AoeSpell")]
	public class AoeSpell : Prefabs.Spells.Scripts.Spell
	{
		
	}
}
