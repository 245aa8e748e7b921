/*
 * Shows or hides its game object when StartQuest is called. If both flags are set, disabling runs
 * first and enabling then leaves it active.
 */
using UnityEngine;

namespace Game.World.Quests
{
    public class QuestDependentItem : MonoBehaviour
    {
        public bool disableOnQuestBegin;
        public bool enableOnQuestBegin;

        public void StartQuest()
        {
            if (disableOnQuestBegin)
            {
                gameObject.SetActive(false);
            }

            if (enableOnQuestBegin)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
