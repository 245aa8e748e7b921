/*
 * Asset describing one taunt line: its text, speaker faction, target filters, links to the lines
 * it answers by id, trigger events, play chance and optional audio clip.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits;
using Game.World.Players;
using UnityEngine;

namespace TauntMessages
{
	public class TauntMessage: ScriptableObject
	{
		public int id;
		public string title;
		public string grouping;
		public string message;
		public Fraction fraction;
		public List<Fraction> toFractions;
		public List<int> toUnitIds;
		public List<int> toHeroIds;
		public List<int> toCreaturesIds;
		public List<int> responseToIds;
		public List<BattleUnitType> toBattleUnitType;
		public double chance;
		public List<TauntMessageEvent> tauntMessageEvents;
		public AudioClip audioClip;
	}
}
