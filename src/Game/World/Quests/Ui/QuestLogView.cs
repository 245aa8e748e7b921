/*
 * Quest log panel for the current human player: it shows the first quest of that player's quest
 * container, with its task views and rewards. Start shows the player and subscribes to turn
 * changes, and each change looks the player up again and rebuilds the panel. The panel hides
 * itself when the container has no quests.
 */
using System.Linq;
using Game.World.GameManagers;
using TMPro;
using UnityEngine;
using Utils.Extensions;

namespace Game.World.Quests.Ui
{
    public class QuestLogView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private Transform objectivesTransform;

        [SerializeField]
        private QuestLogTaskView questLogTaskViewPrefab;

        [SerializeField]
        private Transform rewardsTransform;

        [SerializeField]
        private RewardView rewardPrefab;

        private void Start()
        {
            Show(TurnManager.Instance.GetCurrentPlayerNonAi());

            TurnManager.Instance.OnPlayerChanged += OnPlayerChanged;
        }

        /// <summary>
        /// The player passed by the event is ignored; the view always asks TurnManager for the
        /// current non-AI player.
        /// </summary>
        private void OnPlayerChanged(Players.Player player)
        {
            var newPlayer = TurnManager.Instance.GetCurrentPlayerNonAi();
            Show(newPlayer);
        }

        /// <summary>
        /// Null is ignored; a player already displayed is shown again, so quests accepted since
        /// appear.
        /// </summary>
        public void Show(Players.Player player)
        {
            if (player == null) return;
            Show(player.questContainer);
        }

        /// <summary>
        /// Only the first quest is shown, even when the container holds several.
        /// </summary>
        public void Show(QuestContainer questContainer)
        {
            if (!questContainer.quests.Any())
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            Show(questContainer.quests.FirstOrDefault());
        }

        private void Show(Quest quest)
        {
            if(quest == null)
            {
                titleText.text = "";
                descriptionText.text = "";
                ClearQuestInfo();
                ClearQuestRewardItems();
                return;
            }
            
            // Displaying a Locked quest unlocks it by setting its status to Active.
            if (quest.QuestStatus == QuestStatus.Locked)
            {
                quest.QuestStatus = QuestStatus.Active;
            }

            titleText.text = quest?.title?.Translate() ?? "";
            descriptionText.text = quest?.description?.Translate() ?? "";

            // Old task and reward views are searched for before new ones are created, so the new
            // ones are not caught by the search.
            ClearQuestInfo();
            ClearQuestRewardItems();

            if (quest != null)
                foreach (var task in quest.questTasks)
                {
                    var item = Instantiate(questLogTaskViewPrefab, objectivesTransform);
                    item.Init(task);
                }

            // Rewards are optional: without a prefab or a container the reward section is skipped.
            if (rewardPrefab != null && rewardsTransform != null)
                foreach (var reward in quest.rewards)
                {
                    var item = Instantiate(rewardPrefab, rewardsTransform);
                    item.Init(reward);
                }
        }

        private void ClearQuestRewardItems()
        {
            if (rewardsTransform == null) return;
            // Without includeInactive, only active RewardViews are found and destroyed.
            var objects = rewardsTransform.gameObject.GetComponentsInChildren<RewardView>();
            foreach (var item in objects)
            {
                Destroy(item.gameObject);
            }
        }

        private void ClearQuestInfo()
        {
            // Only active task views are found here as well, since includeInactive is not passed.
            var objects = objectivesTransform.gameObject.GetComponentsInChildren<QuestLogTaskView>();
            foreach (var item in objects)
            {
                Destroy(item.gameObject);
            }
        }
    }
}
