/*
 * Holds a player's quests. Init starts every quest already in the list, and Add appends a quest
 * and starts it at once, linking it to this container.
 */
using Game.World.Players;
using System.Collections.Generic;
using UnityEngine;

namespace Game.World.Quests
{
    [System.Serializable]
    public class QuestContainer
    {
        public Player owner;
        public List<Quest> quests = new List<Quest>();

        public void Init()
        {
            foreach (var quest in quests)
            {
                quest.Init(this);    
            }
        }

        public void Add(Quest quest)
        {
            quests.Add(quest);
            quest.Init(this);
        }
    }
}
