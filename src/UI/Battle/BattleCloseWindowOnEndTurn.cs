/*
 * Subscribes to the battle manager's turn-end event in Start and fires the inspector-assigned
 * close event each time a turn ends.
 */
using Game.Battle;
using UnityEngine;
using UnityEngine.Events;

namespace UI.Battle
{
    public class BattleCloseWindowOnEndTurn : MonoBehaviour
    {

        public UnityEvent close;
        
        void Start()
        {
            BattleManager.Instance.OnTurnEnd += OnTurnEnd;
        }

        private void OnTurnEnd()
        {
            close?.Invoke();
        }
    }
}
