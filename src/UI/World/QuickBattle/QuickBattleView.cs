/*
 * Runs an automatic battle between two units and shows the outcome. Init opens the view and starts
 * a MEC coroutine that asks BattleSimulation for a result, sending log lines through LogAction.
 * The coroutine waits until the result is Ready, then fills both unit views and the lost unit's
 * items. Accept applies the result and reports to the callback whether the attacker won. Cancel
 * only closes. Close clears the items, the log and the stored result.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Battle;
using Game.Battle.Simulator;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using MEC;
using TMPro;
using UI.Battle.BattleFeedbackViews;
using UI.TauntMessages;
using UI.World.Items.Artifacts;
using UnityEngine;

namespace UI.World.QuickBattle {
    public class QuickBattleView : MonoBehaviourSingleton<QuickBattleView> {
        [SerializeField] private BattleFeedbackUnitView attackerUnitView;
        [SerializeField] private BattleFeedbackUnitView defenderUnitView;

        [SerializeField] private ArtifactDisplayItem _artifactDisplayItemPrefab;
        [SerializeField] private Transform itemsTransform;
        [SerializeField] private Transform itemsTitleTransform;

        [SerializeField] private Transform simulatingTransform;
        [SerializeField] private Transform logTransform;

        /// <summary>
        /// This is null until the simulation returns and again after Close. Accept and Cancel
        /// ignore calls while it is null.
        /// </summary>
        private BattleResult _battleResult;
        OnBattleEndDelegate _battleEnd;

        private void Awake() {
            // The view starts hidden; only Init shows it.
            gameObject.SetActive(false);
        }

        public void Init(Unit attackerUnit, Unit defenderUnit, OnBattleEndDelegate battleEnd = null) {
            _battleEnd = battleEnd;
            simulatingTransform.gameObject.SetActive(true);
            gameObject.SetActive(true);
            Timing.RunCoroutine(_SimulateBattle(attackerUnit, defenderUnit));
        }

        public void Accept() {
            if (_battleResult == null) return;
            // UpdateUnits is called only here, so Cancel never applies the result to the units.
            _battleResult.UpdateUnits();
            TauntMessageStartBattleView.Instance.Close();
            _battleEnd?.Invoke(_battleResult.Attacker.Won);
            Close();
        }

        public void Cancel() {
            if (_battleResult == null) return;
            Close();
        }

        private void Close() {
            ClearItems();
            _battleResult = null;
            ClearLog();
            gameObject.SetActive(false);
        }

        private void SetItems() {
            // The items title is shown only when the lost unit has at least one item. A null list
            // hides the title and adds no views.
            IEnumerable<ArtifactData> lostUnitItems = _battleResult.LostUnit.GetAllItems();

            if (lostUnitItems == null || !lostUnitItems.Any()) {
                if (itemsTitleTransform != null) {
                    itemsTitleTransform.gameObject.SetActive(false);
                }
            }
            else {
                if (itemsTitleTransform != null) {
                    itemsTitleTransform.gameObject.SetActive(true);
                }
            }
            
            if (lostUnitItems == null) return;
            foreach (ArtifactData item in lostUnitItems) {
                var view = Instantiate(_artifactDisplayItemPrefab, itemsTransform);
                view.Init(item);
            }
        }

        private void ClearItems() {
            var list = itemsTransform.GetComponentsInChildren<ArtifactDisplayItem>();
            foreach (var v in list) {
                Destroy(v.gameObject);
            }
        }

        public void LogAction(string msg) {
            // Each message becomes a new TextMeshProUGUI object parented under logTransform with
            // font size 15. ForceMeshUpdate builds its text geometry immediately.
            var text = new GameObject {
                transform = {parent = logTransform}
            }.AddComponent<TextMeshProUGUI>();
            text.text = msg;
            text.fontSize = 15;
            text.ForceMeshUpdate();
        }

        public void ClearLog() {
            var list = logTransform.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (var v in list) {
                Destroy(v.gameObject);
            }
        }

        private IEnumerator<float> _SimulateBattle(Unit attackerUnit, Unit defenderUnit) {
            _battleResult = BattleSimulation.Instance.SimulateFight(attackerUnit, defenderUnit, LogAction);
            // Polls once per frame. A null result skips the wait and is handled below.
            while (_battleResult != null && !_battleResult.Ready) {
                yield return Timing.WaitForOneFrame;
            }

            // With no result, the spinner and the view are hidden directly, without running Close.
            if (_battleResult == null) {
                simulatingTransform.gameObject.SetActive(false);
                gameObject.SetActive(false);
                yield break;
            }

            simulatingTransform.gameObject.SetActive(false);
            attackerUnitView.Init(_battleResult.Attacker);
            defenderUnitView.Init(_battleResult.Defender);

            SetItems();
        }
    }
}
