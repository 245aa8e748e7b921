/*
 * Shows the battle turn order. The acting unit goes in one slot; the fixed list of slots holds the
 * rest of this round, then a round marker, then the full queue repeated with a new round marker
 * each time it wraps, until every slot is filled. The view draws once from the manager's state in
 * Start, redraws on each queue-change event and unsubscribes on destroy.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using UnityEngine;

namespace UI.Battle.Queue
{
    public class BattleQueueView : MonoBehaviour
    {
        public QueueItemView current;
        public List<QueueItemView> queueItems;
        
        void Start()
        {
            BattleManagerOnQueueChange(BattleManager.Instance.current, BattleManager.Instance.CurrentQueue, BattleManager.Instance.Queue);
            BattleManager.Instance.OnQueueChange += BattleManagerOnQueueChange;
        }

        private void BattleManagerOnQueueChange(BattleUnit battleUnit, List<BattleUnit> currentQueue, List<BattleUnit> queue)
        {
            // When the full queue is empty, every slot is cleared (a null unit hides it) and only
            // the current unit is shown.
            if (queue.Count == 0)
            {
                foreach (var queueItem in queueItems)
                {
                    queueItem.Init(null);
                }
                
                current.Init(battleUnit);
                return;
            }
            
            current.Init(battleUnit);
            
            var i = 0;
            // Units still to act this round fill the first slots, and the loop stops early if the
            // slots run out.
            foreach (var unit in currentQueue)
            {
                queueItems[i].Init(unit);
                i++;
                if (i >= queueItems.Count) break;
            }
            
            if (i >= queueItems.Count) return;
            
            // After this round's units comes a marker slot holding the current round number, then
            // the later rounds.
            var round = BattleManager.Instance.Round;
            queueItems[i].Init(round);
            i++;
            
            var x = 0;
            while (i < queueItems.Count)
            {
                
                if (i >= queueItems.Count)
                {
                    break;
                }
                
                // When the full queue runs out, the index wraps to its start and the next round
                // marker is inserted. With 6 slots, one unit X left this round, round 2 and a
                // queue of [A, B], the slots read X, 2, A, B, 3, A.
                if (x >= queue.Count)
                {
                    x = 0;
                    round++;
                    queueItems[i].Init(round);
                    i++;
                    continue;
                }
                
                var unit = queue[x];
                x++;
                queueItems[i].Init(unit);
                i++;
            }
        }

        private void OnDestroy()
        {
            // The manager may already be gone when this object is destroyed, so the unsubscribe is
            // guarded.
            if (BattleManager.Instance != null)
            {
                BattleManager.Instance.OnQueueChange -= BattleManagerOnQueueChange;
            }
        }
    }
}
