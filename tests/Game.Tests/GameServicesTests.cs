/*
 * Covers battle spells cast through the spell book view and the hero's SpellCaster, the music
 * mixers of the world and battle views, taunt bubbles, the link button and a few small utilities.
 * Battle tests build a BattleSetup, raise stats with Stat, build the book with BookView, and then
 * use Hover and Click at unit positions, reading Manager for the unit whose turn it is. The
 * helpers here build views, music queues and taunt data by hand and set private fields through
 * TestWorld, so each test wires its objects before it starts the battle or plays the music. Most
 * tests end by checking that no error was logged.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Spells;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Music;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Prefabs.Spells.Scripts;
using Spells;
using TauntMessages;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Game.World.Buildings.Castles.CastleBuildings;
using UI.World.BuildingsViews.RewardsBuildingViews;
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
        /// <summary>
        /// The battle UI's spell book (one spell a side), its spell tile prefab with a button, and the
        /// tooltip canvas.
        /// </summary>
        private static SpellBookView BookView()
        {
            var go = new GameObject("SpellBookView");
            // The view starts hidden; Open shows it, and choosing a spell hides it again.
            go.SetActive(false);
            var book = TestWorld.Fill(go.AddComponent<SpellBookView>());
            book.spellsPerPage = 1;
            // Every tile made from the prefab carries a Button, whose interactable flag the tests
            // read to see whether a spell can be cast.
            TestWorld.Fill(TestWorld.Get<SpellView>(book, "spellViewPrefab")).gameObject.AddComponent<Button>();
            new GameObject("ToolTipCanvas").AddComponent<ToolTipManager>();
            return book;
        }

        /// <summary>
        /// Collects the tiles under the left page holder and then the right one; with one spell a
        /// side, a page shows at most two.
        /// </summary>
        private static SpellView[] Tiles(SpellBookView book) =>
            new[] { "spellLeftView", "spellRightView" }.SelectMany(x => TestWorld.Get<RectTransform>(book, x).GetComponentsInChildren<SpellView>()).ToArray();

        private static float Mana(Hero hero) => hero.statistics[StatisticsType.Mana].value;

        [Fact]
        public void CastSpell_PlayerPicksASpellInTheBookAndClicksAnEnemy()
        {
            var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Creature enemy = b.Defender.creatures[0];
            // Spell id 1 aimed at an enemy unit; the results below show that 4 is its mana cost
            // and 30 its damage.
            hero.heroData.spellBook.spells.Add(NewSpell<Spell>(1, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 4, 30));
            // Priority 10 lets the hero act first, which the unit returned by
            // StartAndWaitFirstTurn confirms.
            Stat(hero, StatisticsType.Priority, 10);
            SpellBookView book = BookView();
            Assert.Same(hero, b.StartAndWaitFirstTurn());

            book.Open();
            SpellView tile = Assert.Single(Tiles(book));
            Assert.True(tile.GetComponent<Button>().interactable);
            // Choosing a tile closes the book and puts the caster into casting mode.
            tile.Cast();
            Assert.False(book.gameObject.activeSelf);
            Assert.True(hero.SpellCaster.IsCasting);

            // Hovering over the enemy marks its hex as in range; the cast clears the mark again.
            Hover(enemy.transform.position);
            Assert.True(enemy.HexNode.isMarkedAsInSpellRange);
            Click(enemy.transform.position);

            // The stack's 240 health minus the spell's 30.
            Assert.Equal(240f - 30f, enemy.health);
            Assert.Equal(10f - 4f, Mana(hero));
            Assert.False(enemy.HexNode.isMarkedAsInSpellRange);
            // Casting does not end the hero's turn.
            Assert.Same(hero, Manager.current);

            // One spell a turn: the book offers it no more.
            book.Open();
            Assert.False(Tiles(book).Single().GetComponent<Button>().interactable);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CastSpell_TargetsSidesCancelUntargetedAndTurnRules()
        {
            var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Creature mine = b.Attacker.creatures[0];
            Creature enemy = b.Defender.creatures[0];
            var bolt = NewSpell<Spell>(1, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 1, 10);
            var heal = NewSpell<HealSpell>(2, SpellCastTarget.Unit, SpellTeamTarget.Player, 1);
            // healValue is private and is set to 15 through TestWorld.
            TestWorld.Set(heal, "healValue", 15f);
            var storm = NewSpell<Spell>(3, SpellCastTarget.None, SpellTeamTarget.Enemy, 1, 5);
            // With cast target None, targetRequired makes the spell strike every enemy stack the
            // moment it is cast.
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
            // Turns are ended until it is the hero's turn.
            Manager.EndTurn();
            Assert.True(RunUntil(() => Manager.current == hero));
            float health = mine.health;

            // An enemy spell is refused on the caster's own stack; Escape cancels without cost.
            Assert.False(bolt.CanCastOn(caster, mine.HexNode));
            Assert.True(bolt.CanCastOn(caster, enemy.HexNode));
            caster.Cast(bolt, () => true);
            Click(mine.transform.position);
            // Escape is held for one frame, which cancels the cast.
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            RunUntil(() => !caster.IsCasting, 100);
            Assert.Equal(health, mine.health);
            Assert.Equal(10f, Mana(hero));
            // spellCasted stays false, so the hero may still cast a spell this turn.
            Assert.False(caster.spellCasted);

            // A heal on the own stack, capped at its full health.
            mine.TakeDamage(20f);
            caster.Cast(heal, () => true);
            Click(mine.transform.position);
            Assert.Equal(health - 5f, mine.health);
            // Healing 100 stops at the stack's full 240.
            mine.Heal(100f);
            Assert.Equal(240f, mine.health);

            // An untargeted spell that asks for targets hits every enemy stack at once, no own one.
            caster.spellCasted = false;
            caster.Cast(storm, () => true);
            // 240 minus the storm's 5.
            Assert.Equal(235f, enemy.health);
            Assert.Equal(240f, mine.health);
            // Only the heal and the storm were paid, 1 mana each: 10 - 2 = 8.
            Assert.Equal(8f, Mana(hero));
            Assert.Equal("", Errors);
        }

        [Fact]
        public void SpellBook_PagesAndFiltersTheHerosSpells()
        {
            var b = new BattleSetup();
            Hero hero = b.Attacker.hero;
            Stat(hero, StatisticsType.Priority, 10);
            // Spells with ids 3, 1 and 2, each costing 20, are added out of order.
            hero.heroData.spellBook.spells.AddRange(new[] { 3, 1, 2 }.Select(x => NewSpell<Spell>(x, SpellCastTarget.Unit, SpellTeamTarget.Enemy, 20)));
            SpellBookView book = BookView();
            b.StartAndWaitFirstTurn();

            // Two a page, sorted by id; too dear for the hero's 10 mana.
            book.Open();
            // Tile names are "Spell" followed by the id, so Substring(5) reads the id back.
            Assert.Equal(new[] { 1, 2 }, Tiles(book).Select(x => int.Parse(x.spellName.text.Substring(5))));
            Assert.False(Tiles(book)[0].GetComponent<Button>().interactable);
            Assert.False(book.prevPageBtn.interactable);
            Assert.True(book.nextPageBtn.interactable);
            // The second page holds only spell 3.
            book.NextPage();
            EngineLoop.RunFrame();
            Assert.Equal("Spell3", Tiles(book).Single().spellName.text);
            Assert.False(book.nextPageBtn.interactable);

            // Filtering by type starts at the first page; an unknown type changes nothing.
            book.Filter("damage");
            EngineLoop.RunFrame();
            // Filtering resets the book to page 0, where both tiles show again.
            Assert.Equal(0, book.page);
            Assert.Equal(2, Tiles(book).Length);
            book.Filter("nonsense");
            Assert.Equal(0, book.page);
            EngineLoop.RunFrame();
            // The mana label shows the hero's 10.
            Assert.Equal("10", TestWorld.Get<TMPro.TextMeshProUGUI>(book, "manaText").text);
            book.Close();
            // Closing clears the tiles from both page holders.
            Assert.Empty(Tiles(book));
        }

        /// <summary>A view's music, as its scene object holds it: a source and one queue of a clip.</summary>
        private static AudioSource Music(InstanceAudioMixer mixer, string clip)
        {
            // The source sits on the mixer's object; the single queue holds one clip of length 100
            // named as given.
            var source = mixer.gameObject.AddComponent<AudioSource>();
            var queue = new MusicQueue();
            TestWorld.Set(queue, "audioClips", new List<AudioClip> { new AudioClip { name = clip, length = 100 } });
            mixer.Init(new List<MusicQueue> { queue }, 0.5f);
            mixer.SetAudioSource(source);
            return source;
        }

        [Fact]
        public void Music_EachViewPlaysItsOwnAndTheWorldResumesAfterBattle()
        {
            var b = new BattleSetup();
            AudioSource world = Music(WorldManager.Instance.GetComponent<InstanceAudioMixer>(), "World");
            var battleMixer = Manager.GetComponent<InstanceAudioMixer>();
            AudioSource battle = Music(battleMixer, "Battle");
            // An intro clip on the battle mixer's master, which plays through a temporary
            // startAudio object.
            TestWorld.Set(battleMixer.master, "startClip", new AudioClip());
            WorldManager.Instance.StopAudio();
            // Stop and then Play gives a fresh start of the world's music.
            WorldManager.Instance.PlayAudio();
            EngineLoop.RunFrames(50);
            Assert.True(world.isPlaying);
            Assert.Equal("World", world.clip.name);
            Assert.InRange(world.volume, 0.01f, 0.99f);
            // The current playing time is kept, to check later that the world track resumes from
            // here.
            float at = world.time;

            // The battle pauses the world's music and plays its intro, then its own queue.
            b.Start();
            EngineLoop.RunFrame();
            Assert.False(world.isPlaying);
            Assert.NotNull(GameObject.Find("startAudio"));
            Assert.True(RunUntil(() => battle.isPlaying, 200));
            Assert.Null(GameObject.Find("startAudio"));
            Assert.Equal("Battle", battle.clip.name);

            // Back on the map the world's track goes on from where it stopped.
            Manager.EndBattleDraw();
            EngineLoop.RunFrames(3);
            Assert.False(battle.isPlaying);
            Assert.True(world.isPlaying);
            Assert.Equal("World", world.clip.name);
            // The track resumes within a tenth of a second of where it was paused.
            Assert.InRange(world.time, at, at + 0.1f);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void Music_PausedInItsIntroThenPlayedAgain_GoesOnToTheNextTrack()
        {
            var mixer = new GameObject("Music").AddComponent<InstanceAudioMixer>();
            var source = mixer.gameObject.AddComponent<AudioSource>();
            var queue = new MusicQueue();
            TestWorld.Set(queue, "audioClips", new List<AudioClip> { new AudioClip { name = "First", length = 1 }, new AudioClip { name = "Second", length = 1 } });
            mixer.Init(new List<MusicQueue> { queue }, 0.5f);
            mixer.SetAudioSource(source);
            // With an intro clip on the master, Play begins with the intro.
            TestWorld.Set(mixer.master, "startClip", new AudioClip());
            EngineLoop.RunFrame();

            // Paused in its intro and played again, it plays its queue in order.
            mixer.Play();
            EngineLoop.RunFrames(3);
            // Paused during the intro and then played again; the queue must still play First and
            // then Second.
            mixer.Pause();
            mixer.Play();
            Assert.True(RunUntil(() => source.isPlaying, 200));
            Assert.Equal("First", source.clip.name);
            // First lasts 1, so the source stops once it ends and then starts Second.
            Assert.True(RunUntil(() => !source.isPlaying, 200));
            Assert.True(RunUntil(() => source.isPlaying, 200));
            Assert.Equal("Second", source.clip.name);
        }

        private static TauntMessage Line(int id, string text, TauntMessageEvent when)
        {
            var line = TestWorld.Data<TauntMessage>(text);
            line.id = id;
            line.message = text;
            line.tauntMessageEvents.Add(when);
            return line;
        }

        /// <summary>The speech bubble prefab (a template under an inactive parent), shown half a second a line.</summary>
        private static TauntMessagePopout Bubble(float chance)
        {
            var go = MenuSetup.Prefab("TauntBubble");
            var bubble = go.AddComponent<TauntMessagePopout>();
            TestWorld.Set(bubble, "textMeshPro", go.AddComponent<TMPro.TextMeshPro>());
            TestWorld.Set(bubble, "disappearsAfter", 0.5f);
            TestWorld.Set(bubble, "offset", Vector3.up);
            TestWorld.Set(bubble, "chance", chance);
            // The popout's prefab field points back at the bubble itself.
            TestWorld.Set(bubble, "tauntMessagePopoutPrefab", bubble);
            return bubble;
        }

        [Fact]
        public void Taunt_AttackingStackSaysItsLineOverItsHead()
        {
            var b = new BattleSetup();
            Creature a = b.Attacker.creatures[0];
            Creature d = b.Defender.creatures[0];
            Stat(a, StatisticsType.Priority, 5);
            Stat(a, StatisticsType.MovmentRange, 10);
            // The defender gets its own copy of its creature data, so the two stacks' taunt
            // collections are set on separate data.
            d.battleUnitData = Object.Instantiate(d.creatureData);
            a.battleUnitData.tauntMessageCollection = TestWorld.Taunts(Line(1, "Charge!", TauntMessageEvent.Attack));
            d.battleUnitData.tauntMessageCollection = TestWorld.Taunts(Line(3, "Ouch", TauntMessageEvent.Defend));
            var bubble = Bubble(1f);
            foreach (BattleUnit unit in Units(b.Attacker).Concat(Units(b.Defender)))
            {
                unit.tauntMessagePopoutPrefab = bubble;
            }

            // Taunts are shown only while this setting is on.
            DradariaSettings.SettingsManager.Settings.showTaunts = true;
            b.StartAndWaitFirstTurn();

            var seen = new List<(string, Vector3)>();
            // On each step, records every non-empty bubble with its position, and reports done
            // once no bubble exists and the attacker's turn is over.
            bool Listen()
            {
                seen.AddRange(Object.FindObjectsOfType<TauntMessagePopout>().Select(x => x.GetComponent<TMPro.TextMeshPro>())
                    .Where(x => x.text != "").Select(x => (x.text, x.transform.position)));
                return Object.FindObjectsOfType<TauntMessagePopout>().Length == 0 && Manager.current != a;
            }

            Click(d.transform.position);
            Assert.True(RunUntil(Listen));
            // The struck side keeps quiet: one line an attack.
            Assert.Equal(new[] { ("Charge!", a.transform.position + Vector3.up) }, seen.Distinct());
            Assert.Equal("", Errors);
        }

        [Fact]
        public void Taunt_SettingsChanceEventsAndSubCollectionsDecideWhatIsSaid()
        {
            var b = new BattleSetup();
            Creature a = b.Attacker.creatures[0];
            Creature d = b.Defender.creatures[0];
            var inner = TestWorld.Taunts(Line(2, "Hold!", TauntMessageEvent.Defend));
            var outer = TestWorld.Taunts(Line(1, "Go!", TauntMessageEvent.Attack));
            outer.subCollections.Add(inner);
            // GetMessages lists the collection's own lines before those of its sub-collections.
            Assert.Equal(new[] { "Go!", "Hold!" }, outer.GetMessages().Select(x => x.message));
            a.battleUnitData.tauntMessageCollection = outer;
            var sure = Bubble(1f);

            // Before showTaunts is turned on, ShowMessage shows nothing and returns false.
            Assert.False(TauntMessagePopout.ShowMessage(sure, a, d, TauntMessageEvent.Attack));
            DradariaSettings.SettingsManager.Settings.showTaunts = true;
            // A bubble with chance 0 never shows.
            Assert.False(TauntMessagePopout.ShowMessage(Bubble(0f), a, d, TauntMessageEvent.Attack));
            // A hero as the speaker gets no bubble.
            Assert.False(TauntMessagePopout.ShowMessage(sure, b.Attacker.hero, d, TauntMessageEvent.Attack));
            // The other side answers the line; then no bubble is left, hidden ones neither.
            d.battleUnitData = Object.Instantiate(d.creatureData);
            var reply = Line(4, "Never!", TauntMessageEvent.Attack);
            reply.responseToIds.Add(2);
            d.battleUnitData.tauntMessageCollection = TestWorld.Taunts(reply);
            // For the Defend event, the attacker's collection offers only "Hold!" from its
            // sub-collection.
            Assert.True(TauntMessagePopout.ShowMessage(sure, a, d, TauntMessageEvent.Defend));
            EngineLoop.RunFrames(2);
            Assert.Equal("Hold!", Object.FindObjectsOfType<TauntMessagePopout>().Single().GetComponent<TMPro.TextMeshPro>().text);
            Assert.True(RunUntil(() => Object.FindObjectsOfType<TauntMessagePopout>().Any(x => x.GetComponent<TMPro.TextMeshPro>().text == "Never!"), 100));
            // Once both lines have gone, no popout without a parent is left, inactive ones
            // included; the template under its parent is not counted.
            Assert.True(RunUntil(() => !Object.FindObjectsOfType<TauntMessagePopout>(true).Any(x => x.transform.parent == null), 100));
        }

        [Fact]
        public void OpenUrl_TheLinkButtonOpensItsAddress()
        {
            var link = new GameObject("Link").AddComponent<OpenUrl>();
            link.Url = "https://example.org/help";
            // Open passes Url to the host, and openedUrl records what was opened.
            link.Open();
            Assert.Equal("https://example.org/help", Application.openedUrl);
        }

        /// <summary>A holder of a serialized dictionary, as an asset would keep one.</summary>
        private sealed class Holder : MonoBehaviour
        {
            public CustomEditors.Game.Buildings.CastleBuildings.CastleBuildingDataDictionary data = new CustomEditors.Game.Buildings.CastleBuildings.CastleBuildingDataDictionary();
        }

        [Fact]
        public void SmallServices_FinderSpeedAndSerializedDictionary()
        {
            // The finder sees the active scene's objects, inactive ones too, but not kept ones.
            var root = new GameObject("Root");
            var near = new GameObject("Near").AddComponent<OpenUrl>();
            near.transform.SetParent(root.transform);
            near.transform.position = new Vector3(1, 1, 0);
            near.gameObject.SetActive(false);
            new GameObject("Far").AddComponent<OpenUrl>().transform.position = new Vector3(9, 0, 0);
            var kept = new GameObject("Kept").AddComponent<OpenUrl>();
            Object.DontDestroyOnLoad(kept.gameObject);
            // Near (inactive) and Far are counted; Kept was moved out of the scene by
            // DontDestroyOnLoad.
            Assert.Equal(2, Utils.ObjectFinder.FindObjectInScene<OpenUrl>().Count);
            // A radius of 2 around the origin takes in Near at about 1.41 away and leaves out Far
            // at 9.
            Assert.Same(near, Utils.ObjectFinder.FindObjectInScene<OpenUrl>(Vector3.zero, 2f).Single());
            Assert.Same(near.gameObject, Utils.ObjectFinder.FindObjectInScene("Near"));
            Assert.Null(Utils.ObjectFinder.FindObjectInScene("Kept"));
            var msg = new GameObject("Msg");
            msg.SetActive(false);
            var view = msg.AddComponent<SelectRewardMsgView>();
            // The inactive SelectRewardMsgView is found through its IBaseView interface.
            Assert.Same(view, Utils.ObjectFinder.FindObjectInSceneImplements<UI.Menu.IBaseView>().Single());

            // A speed hook takes the stored speed when it wakes and only its own setting's changes.
            DradariaSettings.SettingsManager.Settings.worldSpeed = 3f;
            var pushed = new List<float>();
            var go = new GameObject("Walker");
            go.SetActive(false);
            var speed = go.AddComponent<Utils.EntitySpeed>();
            speed.eventName = "worldSpeed";
            speed.entitySpeedEvent.AddListener(pushed.Add);
            // Activating wakes the hook, which pushes the stored 3; afterwards the battleSpeed
            // change is ignored and the worldSpeed 4 is pushed.
            go.SetActive(true);
            speed.SetSpeed("battleSpeed", 5f);
            speed.SetSpeed("worldSpeed", 4f);
            Assert.Equal(new[] { 3f, 4f }, pushed);

            // A serialized dictionary keeps its pairs through a copy of its holder.
            var holder = new GameObject("Holder").AddComponent<Holder>();
            var hall = TestWorld.Data<CastleBuildingData>("Hall");
            holder.data[CastleBuildingType.TownHall] = new List<CastleBuildingData> { hall };
            var copy = Object.Instantiate(holder);
            Assert.Same(hall, copy.data[CastleBuildingType.TownHall].Single());
            // The copy gets its own dictionary, which holds the same asset reference as the
            // original.
            Assert.NotSame(holder.data, copy.data);
        }
    }
}
