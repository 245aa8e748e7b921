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
    }
}
