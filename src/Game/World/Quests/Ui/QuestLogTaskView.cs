/*
 * Shows one quest task's title and keeps its colour in step with the task's status by checking it
 * every fixed step.
 */
using System;
using Game.World.Quests.QuestTasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace Game.World.Quests.Ui
{
    public class QuestLogTaskView : MonoBehaviour
    {
        QuestTask _questTask;
        QuestTaskStatus _status;

        public TextMeshProUGUI textMeshProUGUI;
        public GameObject completedImg;
        public Color completedColor;
        public Color activeColor;
        public Color lockedColor;

        public void Init(QuestTask questTask)
        {
            _questTask = questTask;

            textMeshProUGUI.text = _questTask.title.Translate();
        }

        /// <summary>
        /// Polls instead of listening for changes; it returns early when nothing changed, and once
        /// Completed it stops updating for good.
        /// </summary>
        public void FixedUpdate()
        {
            if (_questTask == null
                || _status == QuestTaskStatus.Completed
                || _status == _questTask.QuestTaskStatus) return;

            switch (_questTask.QuestTaskStatus)
            {
                case QuestTaskStatus.Locked:
                    textMeshProUGUI.color = lockedColor;
                    break;
                case QuestTaskStatus.Active:
                    textMeshProUGUI.color = activeColor;
                    break;
                case QuestTaskStatus.Completed:
                    textMeshProUGUI.color = completedColor;
                    if (completedImg != null)
                    {
                        completedImg.gameObject.SetActive(true);
                    }
                    break;
                // Failed keeps the current colour; the status is still recorded below, so this
                // branch is not re-entered.
                case QuestTaskStatus.Failed:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Recorded only after the display is updated, so the next step sees no change.
            _status = _questTask.QuestTaskStatus;
        }
    }
}
