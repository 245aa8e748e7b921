using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.BattleUnits.Modifiers.Skills;
using Game.Battle.BattleUnits.Projectiles;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using MEC;
using Prefabs.Spells.Scripts;
using SI;
using Testowe;
using Testowe.Spele;
using Testowe.Spells.Scripts;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.ToolTips.Units;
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
        public void MoveCreature_OnHexZeroItsNeighboursAreReachable()
        {
            // The host battlefield's hexes lie off (0,0), so the footmen are searched on an open field of cost 1.
            var finder = new HexPathFinder((hex, unit) => 1f, (hex, unit, isEnd) => true);
            var reach = finder.GetPossiblePaths(HexCoordinates.Zero, 1, _a);
            Assert.Equal(HexagonMath.GetNeighbours(HexCoordinates.Zero).OrderBy(x => x.ToString()), reach.OrderBy(x => x.ToString()));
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
        public void AttackEnemyStack_DefenceSkillsWidenThePreviewAndRollByTheirChance()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            Stat(_a, StatisticsType.DamageRange, 0);
            var sure = Skill<ExtraBattleUnitDamageReductionModifierSkill>(("armor", -10f), ("damageReduction", 0.5f), ("chance", 1f));
            _b.Defender.AddBattleUnitModifier(sure);
            _b.StartAndWaitFirstTurn();

            // 20 footmen of strength 4 against armour 0 (-10 only lowers its floor) and a reduction
            // of 0 to 0.5: 80 x 0.5 = 40 to 80 damage, killing 3 to 6 of 20 x 12 health.
            Assert.Equal("40-80, kills 3-6", Preview(_d));

            // A reduction of 0.9 with chance 0 never comes: the strike deals the whole 80, 6 killed.
            _b.Defender.RemoveBattleUnitModifier(sure);
            _b.Defender.AddBattleUnitModifier(Skill<ExtraBattleUnitDamageReductionModifierSkill>(("damageReduction", 0.9f)));
            StrikeEnemy();
            Assert.Equal(160f, _d.health);
            Assert.Equal(14, _d.count);
        }

        [Fact]
        public void AttackEnemyStack_TheCastleWallCutsTheStrike()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            Stat(_a, StatisticsType.DamageRange, 0);
            _b.Defender.AddBattleUnitModifier(Skill<DefenceWallModifier>(("value", 0.5f)));
            _b.StartAndWaitFirstTurn();

            // 80 damage less the wall's certain reduction, rolled between 0 and 0.5: 40 to 80 dealt
            // (160 to 200 health left), and not the whole 80 a strike past the wall would deal.
            StrikeEnemy();
            Assert.InRange(_d.health, 160.01f, 200f);
        }

        [Fact]
        public void AttackEnemyStack_ClawsAlsoHitTheEnemyNextToBoth()
        {
            Stat(_a, StatisticsType.MovmentRange, 10);
            Stat(_a, StatisticsType.DamageRange, 0);
            _b.Attacker.AddBattleUnitModifier(Skill<ClawSkill>());
            _b.Defender.AddCreature(_d.creatureData, 20, true);
            Creature next = _b.Defender.creatures[1];
            _b.StartAndWaitFirstTurn();

            // The footmen strike from the one free hex next to both stacks: each takes 80, 6 killed.
            StrikeEnemy();
            Assert.Equal(1, Distance(_a, next));
            Assert.Equal(160f, _d.health);
            Assert.Equal(160f, next.health);
            Assert.Equal(14, next.count);
        }

        [Fact]
        public void AttackEnemyStack_AShootersArrowLandsHurtsTheTargetAndTheTurnPasses()
        {
            Stat(_a, StatisticsType.AttackRange, 12);
            // The art: an attack clip that looses the arrow at 0.2 s, an arrow (trigger, kinematic body) kept off the field.
            var shot = new AnimationClip { length = 0.3f, events = new[] { new AnimationEvent { time = 0.2f, functionName = "ShootProjectile" } } };
            _a.battleUnitData.rangedAttack.attackEast = _a.battleUnitData.rangedAttack.attackWest = shot;
            var arrow = new GameObject("Arrow");
            arrow.transform.position = new Vector3(-500, -500, 0);
            arrow.AddComponent<BoxCollider2D>().isTrigger = true;
            arrow.AddComponent<Rigidbody2D>().isKinematic = true;
            var projectile = TestWorld.Data<ProjectileData>("Arrow");
            projectile.speed = 10;
            projectile.hitClip = new AnimationClip { length = 0.1f };
            projectile.prefab = arrow.AddComponent<Projectile>();
            _a.battleUnitData.rangedAttack.projectileData = projectile;
            _b.StartAndWaitFirstTurn();
            Assert.True(Distance(_a, _d) > 1);

            Click(_d.transform.position);
            Assert.True(RunUntil(() => Manager.current != _a));

            Assert.True(_d.health < 240);
            Assert.Equal(Mathf.CeilToInt(_d.health / 12), _d.count);
            Assert.True(Distance(_a, _d) > 1);
            Assert.Empty(Object.FindObjectsOfType<Projectile>().Where(x => x != projectile.prefab));
            Assert.Equal("", Errors);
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
            // End turn and wait, pressed while the battle loads, before any unit has the turn, do nothing.
            _b.Start();
            Manager.EndTurn();
            Manager.Wait();
            Assert.True(RunUntil(() => Manager.current != null));
            Assert.Same(_a, Manager.current);

            // The battle ends once, not again on the next physics steps.
            int ends = 0;
            Manager.OnEndBattle += () => ends++;
            Manager.Surrender();
            Assert.True(RunUntil(() => BattleFeedbackView.Instance.gameObject.activeSelf));
            Assert.Equal(1, ends);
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
        public void AutoResolve_AFallenStacksHexLetsTheNextStackThrough()
        {
            GameManager.Instance.players[0].playerData.isAi = true;
            // The enemy footmen shoot from their corner, which has three free hexes next to it; three
            // single footmen take them first, so the strong footmen can only strike once one has fallen.
            for (var i = 0; i < 3; i++)
            {
                _b.Attacker.AddCreature(_a.creatureData, 1, true);
            }

            foreach (Creature one in _b.Attacker.creatures.Skip(1).Where(x => x != null))
            {
                Stat(one, StatisticsType.Priority, 9);
            }

            Stat(_a, StatisticsType.Strenght, 40);
            Stat(_d, StatisticsType.AttackRange, 12);

            Timing.RunCoroutine(_b.Attacker.SiStartBattle(_b.Defender));
            Assert.True(RunUntil(() => _b.Defender == null || _b.Attacker == null));
            Assert.True(_b.Defender == null);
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

        [Fact]
        public void CastSpell_ABuffsModifierCountsInTheDamagePreview()
        {
            Hero hero = _b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            var buff = new GameObject("BuffPrefab").AddComponent<Buff>();
            TestWorld.Set(buff, "roundToLive", 2);
            TestWorld.Set(buff, "battleUnitModifier", Skill<ExtraBattleUnitDamageModifierSkill>(("damage", 2f), ("chance", 1f)));
            var spell = NewSpell<BuffSpell>(1, SpellCastTarget.Unit, SpellTeamTarget.Player, 1);
            TestWorld.Set(spell, "buff", buff.gameObject);
            _b.StartAndWaitFirstTurn();

            hero.SpellCaster.Cast(spell, () => true);
            Click(_a.transform.position);
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == _a));

            // Strength 4 +- 1 and the buff's certain +2: 3 to 7 a footman, 60 to 140 for 20,
            // killing 5 to 11 of 20 x 12 health.
            Assert.Equal("60-140, kills 5-11", Preview(_d));
        }

        [Fact]
        public void CastSpell_TheSameSpellHitsTheSameStackAgainNextRound()
        {
            Hero hero = _b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            var bolt = NewSpell<Spell>(1, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 1, 10);
            _b.StartAndWaitFirstTurn();
            hero.SpellCaster.Cast(bolt, () => true);
            Click(_d.transform.position);
            Assert.Equal(230f, _d.health);

            // The footmen wait, the enemy side acts; in round 2 the bolt hits the same stack again.
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == _a));
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == hero));
            Assert.Equal(2, Manager.Round);
            hero.SpellCaster.Cast(bolt, () => true);
            Click(_d.transform.position);
            Assert.Equal(220f, _d.health);
        }

        [Fact]
        public void CastSpell_ABoltOverBothHexesOfAWideStackHitsItOnce()
        {
            Hero hero = _b.Attacker.hero;
            // The hero summons 10 footmen of a two-hex kind, and next round bolts them with a range of 1.
            var bolt = NewSpell<Spell>(2, SpellCastTarget.Hex, SpellTeamTarget.Player, 1, 10, 1);
            HexNode hex = Manager.battlefield.attackerNodes.First(x => x.isWalkable);
            var big = SummonWide(hex);
            Assert.Equal(2, Grid.hexes.Values.Count(x => x.battleUnit == big));

            // The footmen and the summoned stack pass; the computer's side acts; in round 2 the bolt hits the wide stack.
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == _a));
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == big));
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == hero));
            float health = big.health;
            hero.SpellCaster.Cast(bolt, () => true);
            Click(hex.transform.position);
            Assert.Equal(health - 10, big.health);
        }

        [Fact]
        public void MoveCreature_AWideStackThatTurnedAfterItCameFreesBothHexesItHeld()
        {
            // Summoned on the first column, the two-hex stack takes its hex and the one to the right, then turns to face the enemy.
            HexNode hex = Manager.battlefield.attackerNodes.First(x => x.isWalkable);
            Creature big = SummonWide(hex);
            HexNode right = Grid[HexagonMath.GetRightNeighbour(hex.hexCoordinates)];
            Assert.Same(big, right.battleUnit);
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == _a));
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == big));

            HexNode target = Grid.hexes.Values.Where(x => x.isMarkedAsWalkable).OrderByDescending(x => x.hexCoordinates.GetDistance(hex.hexCoordinates)).First();
            Click(target.transform.position);
            Assert.True(RunUntil(() => Manager.current != big));

            // Both hexes it left are free again; it holds the two it stands on.
            Assert.Same(target, big.HexNode);
            Assert.Null(hex.battleUnit);
            Assert.Null(right.battleUnit);
            Assert.True(right.isWalkable);
            Assert.Equal(2, Grid.hexes.Values.Count(x => x.battleUnit == big));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CastSpell_AWideStackSummonedOnTheLastColumnStandsOnItsOneHex()
        {
            HexNode edge = Manager.battlefield.defenderNodes.Where(x => x.isWalkable).OrderBy(x => x.transform.position.y).First();

            Creature big = SummonWide(edge);

            // No hex lies beyond the edge, so the stack holds and stands on the one it was summoned to.
            Assert.Equal(new[] { edge }, Grid.hexes.Values.Where(x => x.battleUnit == big));
            Assert.Equal(edge.transform.position, big.transform.position);
            Assert.Equal("", Errors);
        }

        /// <summary>The attacker's hero, acting first, summons 10 footmen of a two-hex kind on the hex.</summary>
        private Creature SummonWide(HexNode hex)
        {
            Hero hero = _b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            var wide = Object.Instantiate((CreatureData)_a.battleUnitData);
            wide.size = 2;
            var summon = NewSummon(wide, 10);
            _b.StartAndWaitFirstTurn();
            hero.SpellCaster.Cast(summon, () => true);
            Click(hex.transform.position);
            Assert.True(RunUntil(() => hex.battleUnit != null, 100));
            return (Creature)hex.battleUnit;
        }

        [Fact]
        public void CastSpell_ASummonThroughItsEffectsClipAddsItsStack()
        {
            Hero hero = _b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            // The effect's prefab: its controller's default state plays a clip that calls Spawn at 0.15 s.
            var clip = new AnimationClip { name = "Summon", length = 0.3f, events = new[] { new AnimationEvent { time = 0.15f, functionName = "Spawn" } } };
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var effect = TestWorld.Child<SpellEffectOnUnit>(prefabs.transform, "SummonEffect");
            TestWorld.Set(effect, "animationClip", clip);
            effect.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip }, defaultState = "Summon" };
            var summon = NewSummon((CreatureData)_a.battleUnitData, 3);
            summon.effectPrefab = effect.gameObject;
            summon.isSpawnedFromAnimation = true;
            _b.StartAndWaitFirstTurn();
            HexNode hex = Manager.battlefield.attackerNodes.First(x => x.isWalkable);

            hero.SpellCaster.Cast(summon, () => true);
            Click(hex.transform.position);
            Assert.True(RunUntil(() => hex.battleUnit != null, 100));

            var summoned = (Creature)hex.battleUnit;
            Assert.Equal(3, summoned.count);
            Assert.Same(_b.Attacker, summoned.unit);
            Assert.Contains(summoned, Manager.Queue);
            Assert.Equal(9f, hero.statistics[StatisticsType.Mana].value);
            Assert.Equal("", Errors);
        }

        /// <summary>The footmen walk up to the enemy stack and strike it (the attack clip's event).</summary>
        private void StrikeEnemy()
        {
            Click(_d.transform.position);
            Assert.True(RunUntil(() => _d.health < 240));
        }

        /// <summary>Spell 1: a hex-target summon of count stacks of the given kind, as the designer fills it.</summary>
        private static SpawnSpell NewSummon(CreatureData kind, int count)
        {
            var summon = NewSpell<SpawnSpell>(1, SpellCastTarget.Hex, SpellTeamTarget.Player, 1);
            TestWorld.Set(summon, "spawnPrefab", kind.prefab.gameObject);
            TestWorld.Set(summon, "creatureData", kind);
            TestWorld.Set(summon, "count", count);
            return summon;
        }

        /// <summary>A modifier asset of kind T with its serialized fields set, as the designer fills it.</summary>
        private static T Skill<T>(params (string Field, object Value)[] fields) where T : BattleUnitModifier
        {
            var skill = TestWorld.Data<T>(typeof(T).Name);
            foreach (var (field, value) in fields)
            {
                TestWorld.Set(skill, field, value);
            }

            return skill;
        }

        /// <summary>The damage preview the tooltip shows while the mouse rests on an enemy stack.</summary>
        private static string Preview(Creature enemy)
        {
            var tip = (DamageIndicatorToolTip)ViewSetup.Tooltips(typeof(DamageIndicatorToolTip)).toolTips[0];
            Hover(enemy.transform.position);
            EngineLoop.RunFrames(30);
            return $"{tip.minDmgText.text}-{tip.maxDmgText.text}, kills {tip.minToKillText.text}-{tip.maxToKillText.text}";
        }

        private static int KilledUnitsStat()
        {
            Steamworks.SteamUserStats.GetStat(Steamworks.Statistics.STAT_KILL_UNITS.ToString(), out int kills);
            return kills;
        }
    }
}
