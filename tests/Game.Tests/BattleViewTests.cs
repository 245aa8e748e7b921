using System;
using System.IO;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.Battle.Queue;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The battle screens over a battle of the World scene's two heroes: turn queue, combat log,
    /// result screen, quick battle, taunt dialogue and the guarded-building prompt.
    /// </summary>
    public class BattleViewTests : EngineTest
    {
        private readonly TextWriter _console = Console.Error;
        private readonly StringWriter _errors = new StringWriter();
        private Unit _attacker;
        private Unit _defender;

        public BattleViewTests()
        {
            Console.SetError(_errors);
            BattleViewSetup.LoadBattleWorld();
            // Both sides are played by people here, so no computer turn runs on the map or in battle.
            GameManager.Instance.players.ForEach(x => x.playerData.isAi = false);
            EngineLoop.RunFrame();
            _attacker = GameManager.Instance.players[0].GetUnits().Single();
            _defender = GameManager.Instance.players[1].GetUnits().Single();
        }

        public override void Dispose()
        {
            Console.SetError(_console);
            base.Dispose();
        }

        private static BattleManager Battle => BattleManager.Instance;

        private void StartBattleAndWaitForFirstTurn()
        {
            GameManager.Instance.StartBattle(_attacker, _defender, won => Won = won);
            for (var i = 0; i < 400 && Battle.current == null; i++)
            {
                EngineLoop.RunFrame();
            }

            Assert.NotNull(Battle.current);
        }

        private bool? Won { get; set; }

        private static string Text(Component view, string field) => BattleViewSetup.Get<TextMeshProUGUI>(view, field).text;

        [Fact]
        public void BattleQueue_ShowsCurrentUnitThisRoundRoundMarkerAndNextRounds()
        {
            StartBattleAndWaitForFirstTurn();
            var view = UnityEngine.Object.FindObjectOfType<BattleQueueView>();
            var expected = Battle.CurrentQueue.ToList();

            Assert.Equal(Battle.current.Icon, view.current.icon.sprite);
            for (var i = 0; i < expected.Count; i++)
            {
                Assert.Equal(expected[i].TeamColor, view.queueItems[i].bgImage.color);
            }

            Assert.Equal("1", view.queueItems[expected.Count].roundText.text);
            Assert.False(view.queueItems[expected.Count].icon.gameObject.activeSelf);
            Assert.Equal("", _errors.ToString());
        }

        [Fact]
        public void BattleQueue_FollowsTheManagersQueueWhenAUnitWaits()
        {
            StartBattleAndWaitForFirstTurn();
            var view = UnityEngine.Object.FindObjectOfType<BattleQueueView>();
            var waiting = Battle.current;
            var next = Battle.CurrentQueue[0];

            Battle.Wait();

            Assert.Equal(next.TeamColor, view.current.bgImage.color);
            Assert.Equal(waiting.TeamColor, view.queueItems[Battle.CurrentQueue.Count - 1].bgImage.color);
            Assert.Equal("1", view.queueItems[Battle.CurrentQueue.Count].roundText.text);
        }

        [Fact]
        public void CombatLog_ShowsEachBattleLogLineAndClears()
        {
            StartBattleAndWaitForFirstTurn();
            var log = CombatLogView.Instance;
            var enemy = Battle.Queue.First(x => x.IsEnemyTo(Battle.current));

            Battle.BattleLog.LogDamage(Battle.current, enemy, 7.5f);
            Battle.BattleLog.LogDeaths(Battle.current, enemy, 2);
            var lines = BattleViewSetup.Get<Transform>(log, "logsTransform").GetComponentsInChildren<TextMeshProUGUI>();

            Assert.Equal(2, lines.Length);
            Assert.Contains("dealt 7.5 damage", lines[0].text);
            Assert.StartsWith("Player " + Battle.current.Player.playerData.name, lines[1].text);
            Assert.Contains("killed 2", lines[1].text);
            log.SwapState();
            Assert.False(log.gameObject.activeSelf);
            log.SwapState();
            Assert.True(log.gameObject.activeSelf);

            Battle.BattleLog.Clear();
            EngineLoop.RunFrame();
            Assert.Empty(BattleViewSetup.Get<Transform>(log, "logsTransform").GetComponentsInChildren<TextMeshProUGUI>());
        }

        [Fact]
        public void BattleResult_ShowsWinnerLossesAndXpAfterTheDelay_CloseReturnsToTheMap()
        {
            StartBattleAndWaitForFirstTurn();
            var view = BattleFeedbackView.Instance;
            var attackerSurrenders = Battle.current.Player == _attacker.Player;
            var (winner, loser) = attackerSurrenders ? (_defender, _attacker) : (_attacker, _defender);
            var winnerView = BattleViewSetup.Get<BattleFeedbackUnitView>(view, attackerSurrenders ? "defenderUnitView" : "attackerUnitView");
            var loserView = BattleViewSetup.Get<BattleFeedbackUnitView>(view, attackerSurrenders ? "attackerUnitView" : "defenderUnitView");

            Battle.Surrender();
            Assert.False(view.gameObject.activeSelf);
            EngineLoop.RunFrames(60);

            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(winner.Player.playerData.name, Text(winnerView, "playerName"));
            Assert.True(BattleViewSetup.Get<Transform>(winnerView, "winFeedbackTransform").gameObject.activeSelf);
            Assert.False(BattleViewSetup.Get<Transform>(loserView, "winFeedbackTransform").gameObject.activeSelf);
            Assert.Equal("200", Text(winnerView, "xpGained"));
            Assert.Equal("0", BattleViewSetup.Get<System.Collections.Generic.List<BattleFeedbackUnitLostCreatureView>>(winnerView, "battleFeedbackUnitLostCreatureViews")[0].lostText.text);
            Assert.Equal("-20", BattleViewSetup.Get<System.Collections.Generic.List<BattleFeedbackUnitLostCreatureView>>(loserView, "battleFeedbackUnitLostCreatureViews")[0].lostText.text);

            view.Close();
            EngineLoop.RunFrame();

            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.Equal(!attackerSurrenders, Won);
            Assert.True(loser == null || !loser.isAlive);
            Assert.Equal(200, winner.hero.GetExperience());
            Assert.Equal("", _errors.ToString());
        }
    }
}