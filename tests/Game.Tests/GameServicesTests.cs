using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Prefabs.Spells.Scripts;
using Spells;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BattleSetup;

namespace Game.Tests
{
    /// <summary>
    /// The player's spells in battle, music, taunts, reward tiles, web links and small services.
    /// Battles are the host's World scene made ready by BattleSetup: player A's hero (human)
    /// attacks player B's, 20 footmen each.
    /// </summary>
    public class GameServicesTests : EngineTest
    {
        /// <summary>A spell asset as the designer fills it.</summary>
        private static T NewSpell<T>(int id, SpellCastTarget target, SpellTeamTarget team, int cost, float damage = 0, int range = 0) where T : Spell
        {
            var spell = TestWorld.Data<T>("Spell" + id);
            spell.id = id;
            spell.spellName = "Spell" + id;
            spell.spellCastTarget = target;
            spell.spellTeamTarget = team;
            spell.manaCost = cost;
            spell.damage = damage;
            spell.tilesRange = range;
            return spell;
        }

        /// <summary>
        /// The battle UI's spell book (one spell a side), its spell tile prefab with a button, the
        /// tooltip canvas, and the hexes on the layer the caster's cursor ray looks at.
        /// </summary>
        private static SpellBookView BookView()
        {
            var go = new GameObject("SpellBookView");
            go.SetActive(false);
            var book = Fill(go.AddComponent<SpellBookView>());
            book.spellsPerPage = 1;
            Fill(TestWorld.Get<SpellView>(book, "spellViewPrefab")).gameObject.AddComponent<Button>();
            new GameObject("ToolTipCanvas").AddComponent<ToolTipManager>();
            foreach (HexNode hex in Grid.hexes.Values)
            {
                hex.gameObject.layer = 29;
            }

            return book;
        }

        private static SpellView[] Tiles(SpellBookView book) =>
            new[] { "spellLeftView", "spellRightView" }.SelectMany(x => TestWorld.Get<RectTransform>(book, x).GetComponentsInChildren<SpellView>()).ToArray();

        private static float Mana(Hero hero) => hero.statistics[StatisticsType.Mana].value;

        [Fact]
        public void CastSpell_PlayerPicksASpellInTheBookAndClicksAnEnemy()
        {
            using var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Creature enemy = b.Defender.creatures[0];
            hero.heroData.spellBook.spells.Add(NewSpell<Spell>(1, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 4, 30));
            Stat(hero, StatisticsType.Priority, 10);
            SpellBookView book = BookView();
            Assert.Same(hero, b.StartAndWaitFirstTurn());

            book.Open();
            SpellView tile = Assert.Single(Tiles(book));
            Assert.True(tile.GetComponent<Button>().interactable);
            tile.Cast();
            Assert.False(book.gameObject.activeSelf);
            Assert.True(hero.SpellCaster.IsCasting);

            Hover(enemy.transform.position);
            Assert.True(enemy.HexNode.isMarkedAsInSpellRange);
            Click(enemy.transform.position);

            Assert.Equal(240f - 30f, enemy.health);
            Assert.Equal(10f - 4f, Mana(hero));
            Assert.False(enemy.HexNode.isMarkedAsInSpellRange);
            Assert.Same(hero, Manager.current);

            // One spell a turn: the book offers it no more.
            book.Open();
            Assert.False(Tiles(book).Single().GetComponent<Button>().interactable);
            Assert.Equal("", b.Errors);
        }

        [Fact]
        public void CastSpell_TargetsSidesCancelUntargetedAndTurnRules()
        {
            using var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Creature mine = b.Attacker.creatures[0];
            Creature enemy = b.Defender.creatures[0];
            var bolt = NewSpell<Spell>(1, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 1, 10);
            var heal = NewSpell<HealSpell>(2, SpellCastTarget.Unit, SpellTeamTarget.Player, 1);
            TestWorld.Set(heal, "healValue", 15f);
            var storm = NewSpell<Spell>(3, SpellCastTarget.None, SpellTeamTarget.Enemy, 1, 5);
            storm.targetRequired = true;
            hero.heroData.spellBook.spells.AddRange(new[] { bolt, heal, storm });
            SpellBookView book = BookView();
            b.StartAndWaitFirstTurn();
            var caster = hero.SpellCaster;

            // Not the hero's turn: its tiles are shut and casting does nothing.
            Assert.NotSame(hero, Manager.current);
            book.Open();
            Tiles(book)[0].Cast();
            Assert.False(caster.IsCasting);
            Assert.All(Tiles(book), x => Assert.False(x.GetComponent<Button>().interactable));
            book.Close();
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == hero));
            float health = mine.health;

            // An enemy spell is refused on the caster's own stack; Escape cancels without cost.
            Assert.False(bolt.CanCastOn(caster, mine.HexNode));
            Assert.True(bolt.CanCastOn(caster, enemy.HexNode));
            caster.Cast(bolt, () => true);
            Click(mine.transform.position);
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            RunUntil(() => !caster.IsCasting, 100);
            Assert.Equal(health, mine.health);
            Assert.Equal(10f, Mana(hero));
            Assert.False(caster.spellCasted);

            // A heal on the own stack, capped at its full health.
            mine.TakeDamage(20f);
            caster.Cast(heal, () => true);
            Click(mine.transform.position);
            Assert.Equal(health - 5f, mine.health);
            mine.Heal(100f);
            Assert.Equal(240f, mine.health);

            // An untargeted spell that asks for targets hits every enemy stack at once, no own one.
            caster.spellCasted = false;
            caster.Cast(storm, () => true);
            Assert.Equal(235f, enemy.health);
            Assert.Equal(240f, mine.health);
            Assert.Equal(8f, Mana(hero));
            Assert.Equal("", b.Errors);
        }

        [Fact]
        public void SpellBook_PagesAndFiltersTheHerosSpells()
        {
            using var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            hero.heroData.spellBook.spells.AddRange(new[] { 3, 1, 2 }.Select(x => NewSpell<Spell>(x, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 20)));
            SpellBookView book = BookView();
            b.StartAndWaitFirstTurn();

            // Two a page, sorted by id; too dear for the hero's 10 mana.
            book.Open();
            Assert.Equal(new[] { 1, 2 }, Tiles(book).Select(x => int.Parse(x.spellName.text.Substring(5))));
            Assert.False(Tiles(book)[0].GetComponent<Button>().interactable);
            Assert.False(book.prevPageBtn.interactable);
            Assert.True(book.nextPageBtn.interactable);
            book.NextPage();
            EngineLoop.RunFrame();
            Assert.Equal("Spell3", Tiles(book).Single().spellName.text);
            Assert.False(book.nextPageBtn.interactable);

            // Filtering by type starts at the first page; an unknown type changes nothing.
            book.Filter("damage");
            EngineLoop.RunFrame();
            Assert.Equal(0, book.page);
            Assert.Equal(2, Tiles(book).Length);
            book.Filter("nonsense");
            Assert.Equal(0, book.page);
            EngineLoop.RunFrame();
            Assert.Equal("10", TestWorld.Get<TMPro.TextMeshProUGUI>(book, "manaText").text);
            book.Close();
            Assert.Empty(Tiles(book));
        }
    }
}
