/*
 * A spell that acts only on a walkable hex. It shows an optional effect there and, after
 * spawnDelay, instantiates a prefab whose Creature is initialized with creatureData and count,
 * then spawned for the caster's hero unit. Cast stores the caster and hex for Spawn to read. When
 * isSpawnedFromAnimation is set, Cast skips the timed spawn and Spawn must be called from
 * elsewhere.
 */
using System.Collections.Generic;
using Game;
using Game.HexGrids;
using Game.World.Players.Units.BattleUnits.Creatures;
using MEC;
using Testowe.Spele;
using UnityEngine;

namespace Testowe.Spells.Scripts
{
	[CreateAssetMenu(fileName = "SpawnSpell", menuName = "ScriptableObjects/Spells/SpawnSpell")]
	public class SpawnSpell : Prefabs.Spells.Scripts.Spell
	{
		[SerializeField] private float spawnDelay;
		[SerializeField] private GameObject spawnPrefab;
		[SerializeField] private CreatureData creatureData;
		[SerializeField] private int count;
		
		private SpellCaster _spellCaster;
		private HexNode _hexNode;
		
		public bool isSpawnedFromAnimation;
		
		public override void Cast(SpellCaster spellCaster, HexNode hex)
		{
			// The caster and hex are stored on the shared asset, so a pending Spawn uses whatever
			// the latest Cast stored.
			_spellCaster = spellCaster;
			_hexNode = hex;
			if (hex.isWalkable)
			{
				if (effectPrefab != null)
				{
					GameObject effect = Instantiate(effectPrefab);
					effect.transform.position = hex.transform.position;
					SpellEffectOnUnit effectOnUnit = effect.GetComponent<SpellEffectOnUnit>();
					if (effectOnUnit != null)
					{
						effectOnUnit.Init(this);
					}
					else
					{
						// An effect without SpellEffectOnUnit is removed once spawnDelay has
						// elapsed.
						Destroy(effect, spawnDelay);
					}
				}
				
				if (!isSpawnedFromAnimation)
				{
					Timing.RunCoroutine(_Spawn());
				}
			}
		}

		private IEnumerator<float> _Spawn()
		{
			yield return Timing.WaitForSeconds(spawnDelay);
			Spawn();
		}
		
		public void Spawn()
		{
			GameObject spawn = Instantiate(spawnPrefab, _hexNode.transform.position, Quaternion.identity);
			Creature creature = spawn.GetComponent<Creature>();
			if (creature != null)
			{
				creature.Init(creatureData, count);
				// The object is deactivated before Creature.Spawn, which receives the hero unit
				// and the target hex.
				spawn.SetActive(false);
				creature.Spawn(_spellCaster.Hero.unit, _hexNode);
			}
		}
	}
}
