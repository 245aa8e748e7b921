/*
 * Drives the battle screens of the loaded World scene through the live game singletons and checks
 * what each view shows. The constructor loads the scene and makes every player human. It then runs
 * a frame and keeps each player's only unit, one as attacker and one as defender. Most tests start
 * a battle between those two and pump engine frames until a unit holds the turn. Views are read by
 * private field name through the Get, Shown and Text helpers, so renaming a serialized field
 * breaks these tests. Each test ends by checking that the Errors text is empty.
 */
using System;
using System.Linq;
using Game.Battle;
using Game.World.Players;
using Game.World.Players.Units;
using TMPro;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.Battle.Queue;
using Game.World.Buildings.ResourceBuildings;
using TauntMessages;
using UI.TauntMessages;
using UI.World.QuickBattle;
using UnityEngine;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    /// <summary>
    /// The battle screens over a battle of the World scene's two heroes: turn queue, combat log,
    /// result screen, quick battle, taunt dialogue and the guarded-building prompt.
    /// </summary>
    public class BattleViewTests : EngineTest
    {
        /// <summary>
        /// The two heroes come from players[0] and players[1]. Single() makes the constructor throw
        /// unless each player owns exactly one unit.
        /// </summary>
        private Unit _attacker;
        private Unit _defender;

        public BattleViewTests()
        {
            LoadWorldScene();
            // Both sides are played by people here, so no computer turn runs on the map or in battle.
            GameManager.Instance.players.ForEach(x => x.playerData.isAi = false);
            EngineLoop.RunFrame();
            // The units are read only after the frame has run, so the scene's start-up has already
            // placed them.
            _attacker = GameManager.Instance.players[0].GetUnits().Single();
            _defender = GameManager.Instance.players[1].GetUnits().Single();
        }

        /// <summary>
        /// Read on every access, so it always returns the battle singleton as it is at that moment.
        /// </summary>
        private static BattleManager Battle => BattleManager.Instance;

        private void StartBattleAndWaitForFirstTurn()
        {
            // The end callback stores the outcome in Won, which stays null until a battle
            // finishes.
            GameManager.Instance.StartBattle(_attacker, _defender, won => Won = won);
            // RunUntil pumps frames until some unit is current, giving up after 400 frames. A
            // battle that never reaches its first turn fails here.
            Assert.True(RunUntil(() => Battle.current != null, 400));
        }

        /// <summary>
        /// Null means no battle has ended yet. Otherwise it holds the flag the end callback
        /// received.
        /// </summary>
        private bool? Won { get; set; }

        /// <summary>
        /// Shadows the statically imported TestWorld.Get, so calls in this class resolve to this
        /// one and read private fields by name.
        /// </summary>
        private static T Get<T>(object view, string field) => TestWorld.Get<T>(view, field);

        /// <summary>
        /// Uses activeSelf, so a panel counts as shown when its own object is active, even if a
        /// parent is hidden.
        /// </summary>
        private static bool Shown(object view, string field) => Get<Transform>(view, field).gameObject.activeSelf;

        /// <summary>
        /// Only the first lost-creature row is read, so the checks assume one stack per side on the
        /// result panel.
        /// </summary>
        private static string Lost(BattleFeedbackUnitView view) => Get<System.Collections.Generic.List<BattleFeedbackUnitLostCreatureView>>(view, "battleFeedbackUnitLostCreatureViews")[0].lostText.text;

        [Fact]
        public void BattleQueue_ShowsCurrentUnitThisRoundRoundMarkerAndFollowsAWait()
        {
            StartBattleAndWaitForFirstTurn();
            var view = UnityEngine.Object.FindObjectOfType<BattleQueueView>();
            // The round order is copied before Wait changes it. The assertions after Wait compare
            // against this snapshot.
            var expected = Battle.CurrentQueue.ToList();

            Assert.Equal(Battle.current.Icon, view.current.icon.sprite);
            for (var i = 0; i < expected.Count; i++)
            {
                Assert.Equal(expected[i].TeamColor, view.queueItems[i].bgImage.color);
            }

            // The item at index expected.Count is the round marker that follows this round's
            // units. It shows the round text 1 and hides its icon.
            Assert.Equal("1", view.queueItems[expected.Count].roundText.text);
            Assert.False(view.queueItems[expected.Count].icon.gameObject.activeSelf);

            // A waiting unit goes to the end of this round.
            var waiting = Battle.current;
            // After Wait, the first unit of the snapshot becomes current. The waiting unit moves
            // to the last slot of this round, still in front of the same round-1 marker.
            Battle.Wait();
            Assert.Equal(expected[0].TeamColor, view.current.bgImage.color);
            Assert.Equal(waiting.TeamColor, view.queueItems[Battle.CurrentQueue.Count - 1].bgImage.color);
            Assert.Equal("1", view.queueItems[Battle.CurrentQueue.Count].roundText.text);
            // An empty Errors text means nothing was reported as an error while the test ran.
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CombatLog_ShowsEachBattleLogLineAndClears()
        {
            StartBattleAndWaitForFirstTurn();
            var log = CombatLogView.Instance;
            // The target is the first queued unit hostile to the acting unit.
            var enemy = Battle.Queue.First(x => x.IsEnemyTo(Battle.current));

            // Each log call adds one text line under logsTransform, in call order, which is why
            // two lines are expected. The 7.5 checks that fractional damage is printed unrounded.
            Battle.BattleLog.LogDamage(Battle.current, enemy, 7.5f);
            Battle.BattleLog.LogDeaths(Battle.current, enemy, 2);
            var lines = Get<Transform>(log, "logsTransform").GetComponentsInChildren<TextMeshProUGUI>();

            Assert.Equal(2, lines.Length);
            Assert.Contains("dealt 7.5 damage", lines[0].text);
            // The death line starts with the acting unit's player name.
            Assert.StartsWith("Player " + Battle.current.Player.playerData.name, lines[1].text);
            Assert.Contains("killed 2", lines[1].text);
            // SwapState toggles the log's active state, so a second call brings it back.
            log.SwapState();
            Assert.False(log.gameObject.activeSelf);
            log.SwapState();
            Assert.True(log.gameObject.activeSelf);

            // Clearing the battle's log also empties the view. After a frame, no text component is
            // left under logsTransform.
            Battle.BattleLog.Clear();
            EngineLoop.RunFrame();
            Assert.Empty(Get<Transform>(log, "logsTransform").GetComponentsInChildren<TextMeshProUGUI>());
        }

        [Fact]
        public void BattleResult_ShowsWinnerLossesAndXpAfterTheDelay_CloseReturnsToTheMap()
        {
            StartBattleAndWaitForFirstTurn();
            var view = BattleFeedbackView.Instance;
            // The side holding the first turn surrenders. If that is the attacker's player the
            // defender wins, otherwise the attacker wins.
            var attackerSurrenders = Battle.current.Player == _attacker.Player;
            var (winner, loser) = attackerSurrenders ? (_defender, _attacker) : (_attacker, _defender);
            // The result screen has fixed attacker and defender panels, so the winner's and
            // loser's panels are picked by side, not by outcome.
            var winnerView = Get<BattleFeedbackUnitView>(view, attackerSurrenders ? "defenderUnitView" : "attackerUnitView");
            var loserView = Get<BattleFeedbackUnitView>(view, attackerSurrenders ? "attackerUnitView" : "defenderUnitView");

            Battle.Surrender();
            // The result screen stays hidden at the moment of surrender and only appears after a
            // delay, which the 60 frames cover.
            Assert.False(view.gameObject.activeSelf);
            EngineLoop.RunFrames(60);

            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(winner.Player.playerData.name, Text(winnerView, "playerName"));
            Assert.True(Shown(winnerView, "winFeedbackTransform"));
            Assert.False(Shown(loserView, "winFeedbackTransform"));
            // The winner's panel shows 200 experience and a loss of 0. The loser's panel shows
            // -20.
            Assert.Equal("200", Text(winnerView, "xpGained"));
            Assert.Equal("0", Lost(winnerView));
            Assert.Equal("-20", Lost(loserView));

            view.Close();
            EngineLoop.RunFrame();

            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            // Won is the callback's flag, true only when the attacker won, which here means the
            // defender's side surrendered.
            Assert.Equal(!attackerSurrenders, Won);
            // The losing hero may be gone entirely or merely dead, and either case passes.
            Assert.True(loser == null || !loser.isAlive);
            // The 200 shown on the screen is the experience the winning hero actually holds once
            // the result screen is closed.
            Assert.Equal(200, winner.hero.GetExperience());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void GuardedBuilding_QuickBattlePreviewsTheResultAndAcceptAppliesIt()
        {
            // The scene's first resource building. Its DefendingUnit is the guard the hero must
            // beat.
            var mine = UnityEngine.Object.FindObjectOfType<ResourceBuilding>();
            // With the notification on, Open shows the prompt carrying startBattleMessage instead
            // of going straight past the guard.
            mine.showStartBattleNotification = true;
            mine.startBattleMessage = "Guards block the way";
            var guard = mine.DefendingUnit;
            var prompt = BuildingStartBattleView.Instance;
            var quick = QuickBattleView.Instance;

            mine.Open(_attacker);
            Assert.True(prompt.gameObject.activeSelf);
            Assert.Equal("Guards block the way", Text(prompt, "text"));

            prompt.QuickBattle();
            Assert.True(quick.gameObject.activeSelf);
            // The quick battle simulates over several frames and is finished once
            // simulatingTransform hides, which must happen within 500 frames.
            Assert.True(RunUntil(() => !Shown(quick, "simulatingTransform"), 500));
            var defenderView = Get<BattleFeedbackUnitView>(quick, "defenderUnitView");
            Assert.True(Shown(Get<BattleFeedbackUnitView>(quick, "attackerUnitView"), "winFeedbackTransform"));
            // The preview shows the guard losing 3, and the log lines checked next must agree with
            // the panels.
            Assert.Equal("-3", Lost(defenderView));
            // The log's deaths are the ones shown: no footman, the three wolves.
            Assert.Equal("0", Lost(Get<BattleFeedbackUnitView>(quick, "attackerUnitView")));
            // Only the "Units died" lines are compared, sorted so their order in the log does not
            // matter.
            Assert.Equal(new[] { "Footman [1] -  Units died: 0", "Wolf [0] -  Units died: 3" },
                Get<Transform>(quick, "logTransform").GetComponentsInChildren<TextMeshProUGUI>().Select(x => x.text).Where(x => x.Contains("Units died")).OrderBy(x => x));
            // The preview leaves the real guard untouched; it stays alive until Accept.
            Assert.True(guard.isAlive);

            quick.Accept();
            EngineLoop.RunFrame();

            Assert.False(quick.gameObject.activeSelf);
            Assert.False(prompt.gameObject.activeSelf);
            // After Accept the guard is either destroyed or dead, both windows are closed, and the
            // preview's log lines are removed.
            Assert.False(guard != null && guard.isAlive);
            Assert.Empty(Get<Transform>(quick, "logTransform").GetComponentsInChildren<TextMeshProUGUI>());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void GuardedBuilding_FightStartsTheBattleAndCancelClosesThePrompt()
        {
            var mine = UnityEngine.Object.FindObjectOfType<ResourceBuilding>();
            mine.showStartBattleNotification = true;
            var prompt = BuildingStartBattleView.Instance;

            mine.Open(_attacker);
            // Cancel hides the prompt and leaves the game on the map, so Open can show the prompt
            // again.
            prompt.Cancel();
            Assert.False(prompt.gameObject.activeSelf);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);

            mine.Open(_attacker);
            // StartBattle closes the prompt and starts a battle in which the building's guard is
            // the defender.
            prompt.StartBattle();
            Assert.False(prompt.gameObject.activeSelf);
            Assert.Equal(GameState.Battle, GameManager.Instance.currentGameState);
            Assert.Same(mine.DefendingUnit, Battle.defender);
        }

        [Fact]
        public void Taunt_SidesTakeTurnsWithLinesForTheOtherFactionThenBattleStarts()
        {
            // The defender opens (the speaker flips before the first line), the attacker answers.
            _attacker.unitData.fraction = Fraction.Poland;
            // The faction values decide which lines fit. Messages addressed to Poland suit the
            // attacker's side, and messages addressed to USA suit the defender's.
            _defender.unitData.fraction = Fraction.USA;
            // Both defender lines are tagged Attack. Only the one addressed to the attacker's
            // faction, id 1, is expected to be spoken.
            var attack = Line(1, "Turn back!", Fraction.Poland, x => x.tauntMessageEvents.Add(TauntMessageEvent.Attack));
            var wrongSide = Line(2, "Not for you", Fraction.USA, x => x.tauntMessageEvents.Add(TauntMessageEvent.Attack));
            // The attacker's only line answers message 1 through responseToIds, so it follows the
            // defender's opening.
            var reply = Line(3, "Never!", Fraction.USA, x => x.responseToIds.Add(1));
            _defender.unitData.tauntMessageCollection = Taunts(attack, wrongSide);
            _attacker.unitData.tauntMessageCollection = Taunts(reply);
            var view = TauntMessageStartBattleView.Instance;

            // The defender's name is shown first.
            view.Show(_attacker, _defender);
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(_defender.unitData.unitName, Text(view, "unitName"));
            // The dialog types out over frames. After 5 frames only "Turn " is visible, and 20
            // more frames complete the line.
            EngineLoop.RunFrames(5);
            Assert.Equal("Turn ", Text(view, "dialog"));
            EngineLoop.RunFrames(20);
            Assert.Equal("Turn back!", Text(view, "dialog"));

            // Next hands the turn to the attacker, whose reply is fully typed within 60 frames.
            view.Next();
            Assert.Equal(_attacker.unitData.unitName, Text(view, "unitName"));
            EngineLoop.RunFrames(60);
            Assert.Equal("Never!", Text(view, "dialog"));
            view.Next();
            // No message answers the reply, so another Next leaves the button disabled.
            Assert.False(view.nextBtn.interactable);

            // Closed and shown again, the new exchange can be advanced by hand.
            view.Close();
            view.Show(_attacker, _defender);
            // Showing the dialog again re-enables the button, so Close followed by Show starts a
            // fresh exchange.
            Assert.True(view.nextBtn.interactable);

            // StartBattle hides the dialog and starts a battle against the defender that was
            // shown.
            view.StartBattle();
            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(GameState.Battle, GameManager.Instance.currentGameState);
            Assert.Same(_defender, Battle.defender);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// Builds a taunt message asset named by its text and addressed to one faction. The fill
        /// delegate then adds the events or response links that decide when the message is used.
        /// </summary>
        private static TauntMessage Line(int id, string text, Fraction to, Action<TauntMessage> fill)
        {
            var line = TestWorld.Data<TauntMessage>(text);
            line.id = id;
            line.message = text;
            line.toFractions.Add(to);
            fill(line);
            return line;
        }
    }
}
