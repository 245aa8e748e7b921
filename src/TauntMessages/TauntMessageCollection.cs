/*
 * Asset that groups taunt messages into a tree and flattens its sub-collections recursively. Both
 * queries are lazy LINQ sequences that list this collection's own messages before those of its
 * sub-collections.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Players;
using Unity.Collections;
using UnityEngine;

namespace TauntMessages
{
	public class TauntMessageCollection : ScriptableObject
	{
		[ReadOnly]
		public int id;
		public string title;
		public string grouping;
		public List<TauntMessage> tauntMessages = new List<TauntMessage>();
		public List<TauntMessageCollection> subCollections = new List<TauntMessageCollection>();

		public IEnumerable<TauntMessage> GetMessages()
		{
			// A null subCollections list yields null here, so only this collection's own messages
			// are returned.
			var subMessages = subCollections?.SelectMany(x => x.GetMessages());
			if (subMessages == null)
			{
				return tauntMessages;
			}
			return tauntMessages.Concat(subMessages);
		}
		
		public IEnumerable<TauntMessage> GetMessagesToFraction(Fraction fraction)
		{
			var ret = subCollections.SelectMany(x => x.GetMessagesToFraction(fraction));

			return tauntMessages.Where(x => x.toFractions.Contains(fraction)).Concat(ret);
		}
	}
}
