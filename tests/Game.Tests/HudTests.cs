/*
 * Drives the World scene HUD through whole turns with real components. Each test builds the views
 * it needs from bare GameObjects, fills their serialized fields by name through TestWorld.Set, and
 * runs a frame or two so the views start and draw. It then acts as the player and checks texts,
 * images and button state. LoadWorld must run first, since it loads the scene and fills _human and
 * _computer, which later assertions compare against TurnManager's current player. Turns pass
 * through EndTurnView.EndTurn or TurnManager.EndTurn, and RunUntil waits for the computer to
 * finish its own turn.
 */
using System.Linq;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using UI.Menu;
using UI.World;
using UI.World.BuildingsViews.CastleViews;
using UI.World.Items.Resources;
using UI.World.MainCircle;
using UI.World.PlayerUnits;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuSetup;

namespace Game.Tests
{
    /// <summary>
    /// The map HUD on the World scene with a human player: end-turn button, calendar, current
    /// player banner and hot-seat popup, hero and town lists, resource bar, windows closed when the
    /// turn passes.
    /// </summary>
    public class HudTests : EngineTest
    {
        /// <summary>
        /// First player of the loaded scene; LoadWorld always makes it human.
        /// </summary>
        private Player _human;
        /// <summary>
        /// Second player; it stays a computer unless LoadWorld is asked for two humans.
        /// </summary>
        private Player _computer;

        [Fact]
        public void EndTurn_HumanEndsTurnAndHudFollows()
        {
            LoadWorld(1);
            EndTurnView endTurn = Make<EndTurnView>("EndTurn");
            // The end-turn view turns this image while the turn is passing, so the test can read
            // its rotation to tell whether the spin is running.
            endTurn.imageToRotate = Image(endTurn.transform);
            Button button = Make<Button>("EndTurnButton");
            // The dependent button only gets its target here; the target's interactable state is
            // what follows the current player.
            Make<PlayerDependentButton>("Dependent").targetButton = button;
            CurrentPlayerView banner = View<CurrentPlayerView>(x => TestWorld.Set(x, "playerName", Text(x.transform)));
            DateView date = Date();
            Image ring = date.GetComponentInChildren<Image>();
            GameObject window = new GameObject("Window");
            // The closer's event deactivates this window, so window.activeSelf tells whether the
            // event fired when the turn ended.
            Make<CloseWindowOnEndTurn>("Closer").close.AddListener(() => window.SetActive(false));
            ResourceInventoryView bar = ResourceBar();
            // 750 gold is the single value the resource bar must show, both before and after the
            // turn passes.
            _human.ResourceInventory.Add(new ResourceValue(750, SceneGold));
            // Two frames let the newly made components start and draw before anything is asserted.
            EngineLoop.RunFrames(2);

            Assert.Same(_human, TurnManager.Instance.GetCurrentPlayer());
            Assert.True(button.interactable);
            Assert.Equal("Poland", Texts(banner).Single());
            Assert.Equal("750", Texts(bar).Single());
            // The calendar opens on week 1, month 1, year 1.
            Assert.Equal(new[] { "W: 1", "M: 1", "Y: 1" }, Texts(date));

            endTurn.EndTurn();
            EngineLoop.RunFrame();
            Assert.Same(_computer, TurnManager.Instance.GetCurrentPlayer());
            // The banner shows the computer's name with its AI suffix, and the button is locked
            // while the computer plays.
            Assert.Equal("USA PLAYER_AI", Texts(banner).Single());
            Assert.False(button.interactable);
            Assert.False(window.activeSelf);
            Assert.Equal("750", Texts(bar).Single());
            Assert.NotEqual(Quaternion.identity, endTurn.imageToRotate.transform.rotation);

            // The computer ends its turn by itself; RunUntil waits up to 5000 for the turn to come
            // back, and the test fails otherwise.
            Assert.True(RunUntil(() => TurnManager.Instance.GetCurrentPlayer() == _human, 5000));
            EngineLoop.RunFrames(2);
            // With one human and one computer, the day advances once per full round. The human's
            // second turn is therefore day 2, and the ring fills 2 of 7: 2/7 ≈ 0.286, compared to
            // three decimals.
            Assert.Equal(2, TurnManager.Instance.day);
            Assert.Equal(2f / 7f, ring.fillAmount, 3);
            Assert.True(button.interactable);
            Assert.Equal(Quaternion.identity, endTurn.imageToRotate.transform.rotation);
            // The whole round must leave Errors empty.
            Assert.Equal("", Errors);
        }

        [Fact]
        public void Calendar_ShowsNewYearAfterLastDay()
        {
            LoadWorld(1);
            DateView date = Date();
            // One frame lets the date view start before the counters are set by hand.
            EngineLoop.RunFrame();
            TurnManager turns = TurnManager.Instance;
            turns.day = 7;
            turns.week = 4;
            turns.month = 12;

            // Two players each end a turn, closing the round on day 7 of week 4 of month 12, so
            // the calendar wraps to week 1, month 1 of year 2.
            turns.EndTurn();
            turns.EndTurn();

            Assert.Equal(new[] { "W: 1", "M: 1", "Y: 2" }, Texts(date));
        }

        [Fact]
        public void CurrentPlayer_HotSeatPopupGreetsEachHuman()
        {
            // Two humans, so the popup must appear for each of them in turn.
            LoadWorld(2);
            EndTurnView endTurn = Make<EndTurnView>("EndTurn");
            endTurn.imageToRotate = Image(endTurn.transform);
            CurrentPopoutPlayerView popup = View<CurrentPopoutPlayerView>(x => TestWorld.Set(x, "playerName", Text(x.transform)));
            EngineLoop.RunFrame();
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Poland", Texts(popup).Single());

            // The popup is closed first, so seeing it active again proves it reopened for the
            // second human.
            popup.Close();
            endTurn.EndTurn();
            endTurn.EndTurn();

            // The second click came during the spin and was ignored.
            Assert.Same(_computer, TurnManager.Instance.GetCurrentPlayer());

            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("USA", Texts(popup).Single());
        }

        [Fact]
        public void HeroAndTownLists_ShowOwnHeroesAndCastles()
        {
            LoadWorld(1);
            // Each Image call adds a child in field order, so heroImage, activeIndicatorImg,
            // movementLeftImg and manaLeftImg are what the later index 3 check relies on.
            GameObject heroRow = Prefab("HeroRow");
            ViewUnitListItem item = heroRow.AddComponent<ViewUnitListItem>();
            foreach (string field in new[] { "heroImage", "activeIndicatorImg", "movementLeftImg", "manaLeftImg" })
            {
                TestWorld.Set(item, field, Image(heroRow.transform));
            }

            TestWorld.Set(item, "levelText", Text(heroRow.transform));
            TestWorld.Set(item, "levelUpIndicator", Make<Button>("LevelUp", heroRow.transform));
            PlayerUnitsView heroes = Make<PlayerUnitsView>("Heroes");
            TestWorld.Set(heroes, "unitViewPrefab", heroRow);
            GameObject townRow = Prefab("TownRow");
            TestWorld.Set(townRow.AddComponent<ViewCastleListItem>(), "castleImage", Image(townRow.transform));
            TestWorld.Set(townRow.GetComponent<ViewCastleListItem>(), "castleName", Text(townRow.transform));
            PlayerCastlesView towns = Make<PlayerCastlesView>("Towns");
            TestWorld.Set(towns, "castleViewPrefab", townRow);
            TestWorld.Set(towns, "contentTransform", towns.transform);
            // Two frames let both lists build their rows from the prefabs for the human's hero and
            // castle.
            EngineLoop.RunFrames(2);

            ViewUnitListItem row = heroes.GetComponentsInChildren<ViewUnitListItem>().Single();
            Unit hero = _human.GetUnits().Single();
            Assert.Same(hero, row.unit);
            Assert.Equal("1", Texts(row).Single());
            Assert.Equal(1f, Images(row)[3].fillAmount);
            ViewCastleListItem town = towns.GetComponentsInChildren<ViewCastleListItem>().Single();
            Assert.Equal("Krakow", Texts(town).Single());

            // 150 experience takes the hero from level 1 to 2 and shows the level-up button.
            hero.hero.AddExperience(150);
            EngineLoop.RunFrame();
            Assert.Equal("2", Texts(row).Single());
            // GetComponentInChildren(true) also finds an inactive button, so activeSelf is what
            // actually decides the check.
            Assert.True(row.GetComponentInChildren<Button>(true).gameObject.activeSelf);

            // On the computer's turn the lists hide nothing of the human's: they keep the last human.
            TurnManager.Instance.EndTurn();
            Assert.True(town.gameObject.activeSelf);
            Assert.Equal(1, heroes.GetComponentsInChildren<ViewUnitListItem>().Length);
            Assert.Equal("", Errors);
        }

        /// <summary>The World scene with its first (and, for two, second) player made human.</summary>
        private void LoadWorld(int humans)
        {
            LoadWorldScene();
            _human = GameManager.Instance.players[0];
            _computer = GameManager.Instance.players[1];
            // Set after loading, so these flags override whatever the scene gave the players.
            _human.playerData.isAi = false;
            // humans < 2 keeps the second player a computer when only one human is requested.
            _computer.playerData.isAi = humans < 2;
        }

        /// <summary>
        /// The calendar view with its week, month and year texts and its turn ring; the end-turn
        /// test reads the ring through GetComponentInChildren&lt;Image&gt;, which finds this image.
        /// </summary>
        private static DateView Date()
        {
            return View<DateView>(x =>
            {
                x.weekText = Text(x.transform);
                x.monthText = Text(x.transform);
                x.yearText = Text(x.transform);
                TestWorld.Set(x, "turnsImage", Image(x.transform));
            });
        }

        /// <summary>
        /// The template row gets an icon and a text, and the bar builds its rows from it, so one
        /// gold entry gives exactly one text.
        /// </summary>
        private ResourceInventoryView ResourceBar()
        {
            GameObject template = Prefab("ResourceView");
            ResourceView view = template.AddComponent<ResourceView>();
            TestWorld.Set(view, "image", Image(template.transform));
            TestWorld.Set(view, "text", Text(template.transform));
            ResourceInventoryView bar = Make<ResourceInventoryView>("Resources");
            TestWorld.Set(bar, "resourceViewPrefab", template);
            return bar;
        }

        /// <summary>
        /// Includes inactive images, so the indexes do not shift when an indicator is hidden.
        /// </summary>
        private static Image[] Images(Component view)
        {
            return view.GetComponentsInChildren<Image>(true);
        }
    }
}
