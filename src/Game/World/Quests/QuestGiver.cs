/*
 * A building that offers quests from availableQuests in list order and takes back finished ones.
 * Awake tags each quest with this giver as its owner. Open first completes the visiting player's
 * quests from this giver that are waiting in ReturnToQuestGiver. It then shows the accept view for
 * the first remaining quest. Accepting removes that quest from the list and adds it to the
 * player's container, which initialises it.
 */
using Game.World.Buildings;
using Game.World.Quests.Ui;
using Game.World.Players.Units;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Game.World.Quests
{
    [CreateAssetMenu(fileName = "QuestGiverData", menuName = "Quests/QuestGiverData", order = 1)]
    public class QuestGiverData : BuildingData
    {
    }

    public class QuestGiver : Building
    {
        public List<Quest> availableQuests;

        /// <summary>
        /// Null when EntranceUnit is null; otherwise the quest container of the entrance unit's
        /// owner.
        /// </summary>
        private QuestContainer PlayerQuestContainer => EntranceUnit == null ? null : EntranceUnit.BaseWorldObject.GetOwner().questContainer;

        protected override void Awake()
        {
            base.Awake();

            if (availableQuests != null)
            {
                foreach (var quest in availableQuests)
                {
                    quest.owner = this;
                }
            }
        }

        Quest TakeQuest()
        {
            if(availableQuests == null || !availableQuests.Any())
            {
                return null;
            }

            var quest = availableQuests.FirstOrDefault();
            availableQuests.Remove(quest);

            return quest;
        }

        void QuestAccepted()
        {
            // TakeQuest returns the same first quest that Open displayed, since both use
            // FirstOrDefault on the same list.
            EntranceUnit.Player.questContainer.Add(TakeQuest());
        }

        protected override bool CanSetOwner => false;

        public override void Open(Unit unit)
        {
            // Turn-ins come first, then the next quest is offered.
            if (PlayerQuestContainer?.quests != null)
            {
                // Instance IDs are compared, so only quests whose owner is this giver are turned
                // in. Each one's rewards go through Quest.Complete.
                foreach (var quest in PlayerQuestContainer.quests.Where(x => x.owner.gameObject.GetInstanceID() == gameObject.GetInstanceID() && x.QuestStatus == QuestStatus.ReturnToQuestGiver))
                {
                    quest.CompleteInQuestGiver();
                }
            }
            if (HasQuest())
            {
                AcceptQuestView.Instance.Open(availableQuests.FirstOrDefault(), QuestAccepted);
            }
        }

        /// <summary>
        /// Requires availableQuests to be non-null, unlike TakeQuest which checks for null.
        /// </summary>
        public bool HasQuest()
        {
            return availableQuests.Any();
        }
    }
}
