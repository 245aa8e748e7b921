/*
 * Dialog that shows a quest offer with its title, description, task titles and rewards, and runs a
 * callback when the player accepts. Open rebuilds the content each time and then shows the view.
 * Accept runs the stored callback and closes, and the callback is dropped when the view is
 * disabled.
 */
using System;
using Game.World.Rewards;
using TMPro;
using UI.Menu;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace Game.World.Quests.Ui
{
    public class AcceptQuestView : BaseView<AcceptQuestView>
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private Transform objectivesTransform;

        [SerializeField]
        private Transform rewardsTransform;

        [SerializeField]
        private Button acceptBtn;

        private Action _onAcceptAction;

        [SerializeField]
        private RewardView rewardPrefab;

        /// <summary>
        /// Call Open once per offer; the onAccept passed here replaces any earlier callback.
        /// </summary>
        public void Open(Quest quest, Action onAccept)
        {
            _onAcceptAction = onAccept;

            titleText.text = quest.title.Translate();

            descriptionText.text = quest.description.Translate();

            foreach (Transform child in objectivesTransform)
            {
                Destroy(child.gameObject);
            }

            foreach (var task in quest.questTasks)
            {
                // Each task title gets a new GameObject with a TextMeshProUGUI under the
                // objectives container, with no prefab involved.
                var text = new GameObject
                {
                    transform = { parent = objectivesTransform }
                }.AddComponent<TextMeshProUGUI>();

                text.text = task.title.Translate();
            }

            // Runs before the new rewards are instantiated, so the search finds only the old
            // RewardViews and leaves the fresh ones alone.
            Clear();

            foreach (var reward in quest.rewards)
            {
                var item = Instantiate(rewardPrefab, rewardsTransform);

                item.Init(reward);
            }

            Open();
        }

        private void Clear()
        {
            // Includes inactive children, so hidden reward views are removed too.
            var objects = rewardsTransform.gameObject.GetComponentsInChildren<RewardView>(true);
            foreach (var item in objects)
            {
                Destroy(item.gameObject);
            }
        }

        public void Accept() {
            _onAcceptAction?.Invoke();
            Close();
        }

        /// <summary>
        /// Dropping the callback here means a later Accept cannot re-run an earlier offer's action.
        /// </summary>
        private void OnDisable()
        {
            _onAcceptAction = null;
        }
    }
}
