/*
 * Keeps an on-screen combat log as a set of text objects under one container transform. Log
 * appends one new text child per message, Clear destroys them, and the open and close methods
 * toggle the whole view.
 */
using TMPro;
using UnityEngine;

namespace UI.Battle
{
    public class CombatLogView : MonoBehaviourSingleton<CombatLogView>
    {
        [SerializeField] private Transform logsTransform;

        public void Log(string msg)
        {
            
            // Each message gets its own new GameObject parented to the log container, so the log
            // grows by one child per call with no cap in this code.
            var go = new GameObject
            {
                transform =
                {
                    parent = logsTransform,
                }
            };
            var textMesh = go.AddComponent<TextMeshProUGUI>();
            
            textMesh.text = msg;
            textMesh.fontSize = 15;

            // Builds the text mesh immediately instead of waiting for the next text update.
            textMesh.ForceMeshUpdate();
        }

        public void Clear()
        {
            // GetComponentsInChildren also checks the container itself, and Destroy removes the
            // objects only at the end of the frame.
            var texts = logsTransform.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (var text in texts)
            {
                Destroy(text.gameObject);
            }
        }
        
        public void Open()
        {
            gameObject.SetActive(true);
        }
        
        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void SwapState()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }
}
