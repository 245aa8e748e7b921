using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;
using MEC;
using SI;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleSetup;

namespace Game.Tests
{
    /// <summary>
    /// Battles on the hex battlefield, in the host's World scene: player A's hero (20 footmen)
    /// attacks player B's (20 footmen). A's footmen act first (higher priority) and A is human
    /// unless a test says otherwise.
    /// </summary>
    public class BattleTests : EngineTest
    {
        private readonly BattleSetup _b;
        private readonly Creature _a;
        private readonly Creature _d;

        public BattleTests()
        {
            _b = new BattleSetup();
            _a = _b.Attacker.creatures[0];
            _d = _b.Defender.creatures[0];
            Stat(_a, StatisticsType.Priority, 5);
        }

        [Fact]
        public void StartBattle_PlacesBothArmiesAndStartsTheFirstTurn()
        {
            BattleUnit first = _b.StartAndWaitFirstTurn();

            Assert.Equal(GameState.Battle, GameManager.Instance.currentGameState);
            Assert.True(Manager.BattleCamera.gameObject.activeSelf);
            Assert.Same(Manager.BattleCamera, GameManager.Instance.CurrentCamera);
            Assert.Equal(new BattleUnit[] { _a, _d }, Manager.Queue.Take(2));
            Assert.Equal(4, Manager.Queue.Count);
            Assert.Same(_a, first);
            Assert.Contains(_a.HexNode, Manager.battlefield.attackerNodes);
            Assert.Contains(_d.HexNode, Manager.battlefield.defenderNodes);
            foreach (Creature c in new[] { _a, _d })
            {
                Assert.Same(c, c.HexNode.battleUnit);
                Assert.False(c.HexNode.isWalkable);
                Assert.Equal(c.HexNode.transform.position, c.transform.position);
                Assert.Equal(12 * 20, c.health);
            }

            // The hexes within the footmen's 4 moves are marked, and only those.
            var marked = Grid.hexes.Values.Where(x => x.isMarkedAsWalkable).ToList();
            var reach = Grid.hexes.Values.Where(x => x.isWalkable && x.hexCoordinates.GetDistance(_a.HexNode.hexCoordinates) <= 4).ToList();
            Assert.NotEmpty(marked);
            Assert.Equal(reach.OrderBy(x => x.GetInstanceID()), marked.OrderBy(x => x.GetInstanceID()));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MoveCreature_ClickOnMarkedHexWalksThereThenPassesTheTurn()
        {
            _b.StartAndWaitFirstTurn();
            HexNode start = _a.HexNode;

            // A hex out of reach is not marked: clicking it does nothing.
            Click(_d.HexNode.GetNeighbours().First(x => x.isWalkable).transform.position);
            RunUntil(() => false, 20);
            Assert.Same(_a, Manager.current);
            Assert.Same(start, _a.HexNode);

            HexNode target = Grid.hexes.Values.Where(x => x.isMarkedAsWalkable).OrderByDescending(x => x.hexCoordinates.GetDistance(start.hexCoordinates)).First();
            Click(target.transform.position);
            Assert.True(RunUntil(() => Manager.current != _a));

            // The turn passes once the creature stands on the hex.
            Assert.Equal(target.transform.position, _a.transform.position);
            Assert.Same(target, _a.HexNode);
            Assert.Same(_a, target.battleUnit);
            Assert.True(start.isWalkable);
            Assert.Null(start.battleUnit);
            Assert.Same(_d, Manager.current);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MoveCreature_FlyersCrossObstaclesButCannotStopOnThem()
        {
            _b.StartAndWaitFirstTurn();
            HexNode start = _a.HexNode;
            int Column(HexNode x) => Mathf.RoundToInt(x.transform.localPosition.x / Mathf.Sqrt(3) - Mathf.RoundToInt(x.transform.localPosition.y / 1.5f) % 2 * 0.5f);
            var wall = Grid.hexes.Values.Where(x => Column(x) == 2).ToList();
            wall.ForEach(x => x.isWalkable = false);
            HexNode beyond = Grid.hexes.Values.First(x => Column(x) == 4 && x.transform.position.y == start.transform.position.y);

            // A walker's path ends before the wall.
            var walk = Grid.GetPath(start.hexCoordinates, beyond.hexCoordinates, _a);
            Assert.NotSame(beyond, walk.Last());
            Assert.DoesNotContain(walk, x => wall.Contains(x));
            _a.battleUnitData.canFlyOverObstacles = true;
            var path = Grid.GetPath(start.hexCoordinates, beyond.hexCoordinates, _a);
            Assert.Same(beyond, path.Last());
            Assert.Contains(path, x => wall.Contains(x));

            // The flyer's reach goes past the wall but no wall hex is offered.
            _a.hexNavAgent.MarkMovableNodes();
            Assert.True(beyond.isMarkedAsWalkable);
            Assert.DoesNotContain(wall, x => x.isMarkedAsWalkable);
        }

        [Fact]
        public void AttackEnemyStack_DamageAndKillsFollowTheStatistics()
        {
            _b.StartAndWaitFirstTurn();
            Stat(_a, StatisticsType.DamageRange, 0);
            Stat(_d, StatisticsType.Armor, 0);

            // 20 footmen of strength 4 hit 20 of 12 health each: the whole stack's damage kills
            // whole units only.
            var result = Game.Battle.BattleUnits.Calculations.DealDamageCalculation.GetAttackResult(_a, _d);
            Assert.Equal(80f, result.Damage, 0.01f);
            Assert.Equal(6, result.UnitsDied);

            // A fatal hit kills the stack, which leaves the queue and frees its hex.
            HexNode hex = _d.HexNode;
            _d.TakeDamage(10000f);
            Assert.False(_d.IsAlive);
            Assert.DoesNotContain(_d, Manager.Queue);
            Assert.True(hex.isWalkable);
            Assert.Null(hex.battleUnit);
        }

        [Fact]
        public void BattleCommands_WaitRequeuesEndTurnPassesAndGridToggles()
        {
            _b.StartAndWaitFirstTurn();

            Manager.Wait();
            Assert.Same(_d, Manager.current);
            Assert.Same(_a, Manager.CurrentQueue.Last());
            Assert.False(_a.canWait);

            // The player cannot end a computer unit's turn.
            Manager.EndTurn();
            Assert.Same(_d, Manager.current);

            Assert.True(RunUntil(() => Manager.current == _b.Attacker.hero));
            Manager.EndTurn();
            RunUntil(() => false, 2);
            Assert.Same(_a, Manager.current);
            Assert.Equal(1, Manager.Round);

            HexNode hex = Grid.hexes.Values.First(x => !x.isMarkedAsWalkable);
            hex.outlineAlpha = 0.5f;
            Manager.ShowDefaultShowGrid();
            Assert.Equal(0.5f, hex.GetComponent<SpriteRenderer>().color.a);
            Manager.ChangeGridOpacity();
            Assert.Equal(0f, hex.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void AttackEnemyStack_ClicksAndFramesAloneStrikeStrikeBackKillAndReturnToTheMap()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            Stat(_a, StatisticsType.Strenght, 8);
            _b.StartAndWaitFirstTurn();
            float experience = _b.Attacker.hero.experience;

            // The footmen walk up and strike (the attack clip's event); the enemy stack strikes back.
            Click(_d.transform.position);
            Assert.True(RunUntil(() => Manager.current != _a));
            Assert.Equal(1, Distance(_a, _d));
            Assert.InRange(_d.count, 1, 19);
            Assert.InRange(_a.count, 1, 19);
            Assert.Equal(Mathf.CeilToInt(_d.health / 12), _d.count);
            Assert.Contains(CombatLogView.Instance.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), x => x.text.Contains("dealt"));
            int left = _a.count;

            // The computer's stack strikes on its own turn and falls to the footmen's strike back.
            Assert.True(RunUntil(() => BattleFeedbackView.Instance.gameObject.activeSelf));
            Assert.True(_a.count < left);
            Assert.Equal(BattleManagerState.EndBattle, Manager.battleManagerState);
            BattleFeedbackView.Instance.Close();
            EngineLoop.RunFrame();

            Assert.True(_b.AttackerWon);
            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.False(Manager.BattleCamera.gameObject.activeSelf);
            Assert.True(_b.Defender == null);
            Assert.DoesNotContain(_b.Defender, GameManager.Instance.players[1].GetUnits());
            Assert.True(_b.Attacker.hero.experience > experience);
            Assert.False(_b.Attacker.inBattle);
            Assert.Same(_b.Attacker.transform, _a.transform.parent);
            Assert.Equal(1, KilledUnitsStat());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void EndBattle_SurrenderingAttackerLosesTheFight()
        {
            _b.StartAndWaitFirstTurn();
            Manager.Surrender();
            Assert.True(RunUntil(() => BattleFeedbackView.Instance.gameObject.activeSelf));
            BattleFeedbackView.Instance.Close();
            EngineLoop.RunFrame();

            Assert.False(_b.AttackerWon);
            Assert.True(_b.Attacker == null);
            Assert.Equal(20, _d.count);
            // The computer's win counts toward no achievement of the person.
            Assert.Equal(0, KilledUnitsStat());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void EndBattle_DrawReturnsToTheWorldWithBothArmies()
        {
            _b.StartAndWaitFirstTurn();
            Manager.EndBattleDraw();
            EngineLoop.RunFrame();

            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.True(_b.Attacker.isAlive && _b.Defender.isAlive);
            Assert.False(_b.Attacker.inBattle || _b.Defender.inBattle);
            Assert.False(BattleFeedbackView.Instance.gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void AutoResolve_ComputerFightIsSimulatedAndTheLoserDies()
        {
            GameManager.Instance.players[0].playerData.isAi = true;
            Stat(_a, StatisticsType.Strenght, 40);
            float experience = _b.Attacker.hero.experience;

            Timing.RunCoroutine(_b.Attacker.SiStartBattle(_b.Defender));
            Assert.True(RunUntil(() => _b.Defender == null));

            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.True(_b.Attacker.isAlive);
            Assert.False(_b.Attacker.inBattle);
            Assert.True(_b.Attacker.hero.experience > experience);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void ComputerControlsUnits_ApproachesAttacksAndTakesOverWhenAsked()
        {
            Stat(_b.Defender.hero, StatisticsType.Priority, 1);
            _b.StartAndWaitFirstTurn();
            Manager.EndTurn();

            // The computer's footmen walk their 4 hexes towards the nearest enemy.
            Assert.True(RunUntil(() => Manager.current != _d));
            Assert.Equal(5, Distance(_a, _d));

            // Its hero shoots at the footmen; then the human hero's turn waits for the player.
            Assert.True(RunUntil(() => Manager.current == _b.Attacker.hero));
            Assert.True(_a.health < 240);

            // Handing the human side to the computer plays its turns too.
            BattleUnitSi.Instance.SetPlayerSi();
            Assert.True(RunUntil(() => Manager.current == _d));
            Assert.True(_d.count < 20);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void HoverFeedback_CursorAndAttackTileFollowTheCurrentUnit()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            _b.StartAndWaitFirstTurn();
            var move = new Texture2D(1, 1);
            var attack = new Texture2D(1, 1);
            foreach (var cursor in Object.FindObjectsOfType<Game.Cursors.BattleCursorChanger>())
            {
                TestWorld.Set(cursor, "move", move);
                TestWorld.Set(cursor, "attack", attack);
            }

            Hover(Grid.hexes.Values.First(x => x.isMarkedAsWalkable).transform.position);
            Assert.Same(move, Cursor.texture);

            // Over the enemy: attack cursor and the hex to strike from marked with the move colour.
            Hover(_d.transform.position);
            Hover(_d.transform.position + new Vector3(-0.3f, 0, 0));
            Assert.Same(attack, Cursor.texture);
            SpriteRenderer Fill(HexNode x) => x.transform.Find("Fill").GetComponent<SpriteRenderer>();
            HexNode from = _d.HexNode.GetNeighbours().Single(x => Fill(x).gameObject.activeSelf && Fill(x).color == x.moveFillColor);

            Hover(new Vector3(-50, -50, 0));
            Assert.Null(Cursor.texture);
            Assert.NotEqual(from.moveFillColor, Fill(from).color);
        }

        [Fact]
        public void CastSpell_SpellRangeIsMarkedAndClicksOnUnitsInItAreLeftToTheSpell()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            _b.StartAndWaitFirstTurn();

            Grid.MarkSpellRange(_d.HexNode.hexCoordinates, 1);
            var inRange = Grid.hexes.Values.Where(x => x.isMarkedAsInSpellRange).ToList();
            Assert.Equal(Grid.GetInRange(_d.HexNode.hexCoordinates, 1).Distinct().OrderBy(x => x.GetInstanceID()), inRange.OrderBy(x => x.GetInstanceID()));
            Assert.Contains(_d.HexNode, inRange);
            Assert.All(inRange, x => Assert.True(x.hexCoordinates.GetDistance(_d.HexNode.hexCoordinates) <= 1));

            Click(_d.transform.position);
            RunUntil(() => false, 50);
            Assert.Same(_a, Manager.current);
            Assert.Equal(20, _d.count);

            Grid.ClearSpell();
            Assert.DoesNotContain(Grid.hexes.Values, x => x.isMarkedAsInSpellRange);
        }

        private static int KilledUnitsStat()
        {
            Steamworks.SteamUserStats.GetStat(Steamworks.Statistics.STAT_KILL_UNITS.ToString(), out int kills);
            return kills;
        }
    }
}
