/*
 * Uses the menus the way a player does. Each test assembles views from GameObjects, fills their
 * serialized fields by name, then clicks, selects or sets values. It checks view state, stored
 * settings, save files and scene loads. The constructor registers a handler that counts loads of
 * the "Level" scene, so a test can assert that starting a game loads the level exactly once after
 * the loading screen has run its frames. Lobby rows follow PlayerRow's dropdown order. Escape
 * sends one frame of key press followed by a chosen number of idle frames.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DradariaSettings;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using Game.World.Indicators;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Heroes;
using GameSelection;
using TMPro;
using UI.Elements;
using UI.Menu;
using UI.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuSetup;

namespace Game.Tests
{
    /// <summary>
    /// The front end (campaign, scenario, lobby, loading screen, intro video) and the settings
    /// screens (Escape stack, in-game menu, options, audio, graphics), driven as a player does.
    /// </summary>
    public class MenuTests : EngineTest
    {
        /// <summary>
        /// Loads of the "Level" scene; xUnit makes a fresh instance per test, so the count starts
        /// at zero each time.
        /// </summary>
        private int _levelLoads;

        public MenuTests()
        {
            // Every level made by Level uses this scene name, so any game start is counted here.
            SceneManager.RegisterScene("Level", () => _levelLoads++);
        }

        [Fact]
        public void Campaign_PickLevelAndDifficulty_LoadsLevel()
        {
            LevelData first = Level(1, "First");
            LevelData second = Level(2, "Second");
            second.difficultyData = new List<DifficultyData> { TestWorld.Data<DifficultyData>("Easy"), TestWorld.Data<DifficultyData>("Hard") };
            // The second difficulty gets type 1, which SelectDifficulty(1) later shows as "1".
            second.difficultyData[1].difficulty = (DifficultyType)1;
            // The second level is unlocked by the first, so it starts locked.
            Campaign campaign = View<Campaign>(x => x.levels = new List<CampaignLevel>
            {
                new CampaignLevel { levelData = first, unlockedByLevelData = new List<LevelData>() },
                new CampaignLevel { levelData = second, unlockedByLevelData = new List<LevelData> { first } }
            });
            LoadSceneView loading = LoadingScreen();
            SelectedLevelInfoView info = LevelInfo();
            SelectCampaignView view = View<SelectCampaignView>(x =>
            {
                x.levelData = new List<LevelData> { first, second };
                x.difficultyText = Text(x.transform);
                TestWorld.Set(x, "selectedLevelInfoView", info);
                TestWorld.Set(x, "levelSelectionItemViewPrefab", LevelRow());
                TestWorld.Set(x, "itemsTransform", x.transform);
            }, false);

            // Opening the view creates one row per level from the row prefab and shows the first
            // level's info.
            view.Open();
            LevelSelectionItemView[] rows = view.GetComponentsInChildren<LevelSelectionItemView>();
            Assert.Equal(2, rows.Length);
            Assert.Equal("First", Texts(info)[0]);
            // Selecting the still-locked second level leaves the info on the first.
            rows[1].Select();
            Assert.Equal("First", Texts(info)[0]);

            // A completed level unlocks the next one, also for the next run of the game.
            campaign.CompleteLevel(first);
            // Completion is written to campaignLevels.json under DataPath.
            Assert.True(File.Exists(Path.Combine(DataPath, "campaignLevels.json")));
            rows[1].Select();
            Assert.Equal("Second", Texts(info)[0]);

            view.SelectDifficulty(1);
            Assert.Equal("1", view.difficultyText.text);
            // Starting shows the loading screen; the 120 frames give it time to load the level and
            // fade out to alpha 0.
            view.StartGame();
            Assert.True(loading.gameObject.activeSelf);
            EngineLoop.RunFrames(120);

            Assert.Equal(1, _levelLoads);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.False(loading.gameObject.activeSelf);
            Assert.Equal(0f, loading.canvasGroup.alpha);
            // The loading screen keeps the chosen level, the chosen difficulty and the level's own
            // player list.
            Assert.Same(second, loading.levelData);
            Assert.Same(second.difficultyData[1], loading.difficultyData);
            Assert.Same(second.playerData, loading.players);
        }

        [Fact]
        public void Scenario_SetUpPlayersInLobby_StartsGame()
        {
            View<Campaign>(x => x.levels = new List<CampaignLevel>());
            LoadSceneView loading = LoadingScreen();
            // Two computer players, two factions (Poland with heroes Anna and Jan, USA with Bob),
            // three colours and one resource reward.
            LevelData level = Level(7, "Skirmish");
            level.playerData.Add(new PlayerData { name = "Red", fraction = Fraction.Poland, isAi = true });
            level.playerData.Add(new PlayerData { name = "Blue", fraction = Fraction.Poland, isAi = true });
            level.factions = new List<FactionData> { Faction(Fraction.Poland, "Anna", "Jan"), Faction(Fraction.USA, "Bob") };
            level.colors = new List<ColorInfo> { new ColorInfo { color = Color.red }, new ColorInfo { color = Color.blue }, new ColorInfo { color = Color.green } };
            level.resources = new List<ResourceValue> { new ResourceValue(500, null) };
            SelectedLevelInfoView info = LevelInfo();
            SelectScenarioView scenarios = View<SelectScenarioView>(x =>
            {
                x.levelData = new List<LevelData> { level };
                x.difficultyText = Text(x.transform);
                TestWorld.Set(x, "selectedLevelInfoView", info);
                TestWorld.Set(x, "levelSelectionItemViewPrefab", LevelRow());
            }, false);
            LobbyView lobby = View<LobbyView>(x =>
            {
                foreach (string field in new[] { "title", "description", "difficulty", "mapSize" })
                {
                    TestWorld.Set(x, field, Text(x.transform));
                }

                TestWorld.Set(x, "playerDataViewPrefab", PlayerRow());
                TestWorld.Set(x, "playersListTransform", x.transform);
                // Hidden at first; StartGame shows it when the game cannot start.
                x.cantStartGame = Make<RectTransform>("CantStart", x.transform);
                x.cantStartGame.gameObject.SetActive(false);
            }, false);

            // A level allowing one faction, not the player's stored one: the row offers that faction's heroes.
            LevelData duel = Level(8, "Duel");
            duel.playerData.Add(new PlayerData { name = "Green", fraction = Fraction.Poland });
            duel.factions = new List<FactionData> { Faction(Fraction.USA, "Bob") };
            duel.colors = level.colors;
            // Opening on Duel first means the lobby must later replace these rows with the
            // skirmish's.
            lobby.Open(duel);
            // Index 2 is the hero dropdown, offering only the USA hero even though the player is
            // stored as Poland.
            Assert.Equal(new[] { "Bob" }, Dropdowns(lobby.GetComponentInChildren<PlayerDataView>())[2].options.Select(x => x.text));

            scenarios.Open();
            // Selecting the level through the info view opens the lobby for it and rebuilds the
            // rows for the skirmish players.
            info.SelectLevel(lobby);
            EngineLoop.RunFrame(); // the Duel row is destroyed at the frame's end
            PlayerDataView[] rows = lobby.GetComponentsInChildren<PlayerDataView>();
            Assert.True(lobby.gameObject.activeSelf);
            // Players take the level colours in order, and the first player starts with the first
            // Poland hero.
            Assert.Equal(new[] { Color.red, Color.blue }, level.playerData.Select(x => x.tintColor));
            Assert.Equal("Anna", level.playerData[0].startingUnit.hero.heroName);

            // Only computer players: the game cannot start.
            lobby.StartGame();
            Assert.True(lobby.cantStartGame.gameObject.activeSelf);

            // Row 0 becomes human with type 0 (human.isAi is false below), and hero index 1 picks
            // Jan, the second Poland hero.
            Dropdowns(rows[0])[0].value = 0;
            Dropdowns(rows[0])[2].value = 1;
            Dropdowns(rows[0])[3].value = 1;
            // A hero picked, then another faction: the first hero of that faction is shown again.
            Dropdowns(rows[1])[2].value = 1;
            // Faction index 1 is USA.
            Dropdowns(rows[1])[1].value = 1;
            Assert.Equal(0, Dropdowns(rows[1])[2].value);
            // Reward index 2 is Resource, so the computer gets the level's resource and no
            // artifact.
            Dropdowns(rows[1])[4].value = 2;
            PlayerData human = level.playerData[0];
            PlayerData computer = level.playerData[1];
            Assert.False(human.isAi);
            Assert.Equal("Jan", human.startingUnit.hero.heroName);
            Assert.Equal(Color.red, human.tintColor);
            Assert.Equal(Fraction.USA, computer.fraction);
            Assert.Equal("Bob", computer.startingUnit.hero.heroName);
            // The start castle follows the new faction: USA's only castle.
            Assert.Same(level.factions[1].castles[0], computer.startCastleData);
            Assert.Same(level.resources[0], computer.randomResource);
            Assert.Null(computer.randomArtifact);

            // Closing one slot is allowed, closing the last open one is not.
            Dropdowns(rows[1])[0].value = 2;
            Dropdowns(rows[0])[0].value = 2;
            Assert.True(computer.disabled);
            Assert.False(human.disabled);
            // The refused close of the last open slot puts its dropdown back to type 0.
            Assert.Equal(0, Dropdowns(rows[0])[0].value);
            // Row 1 returns to type 1, so both players take part in the game.
            Dropdowns(rows[1])[0].value = 1;

            lobby.StartGame();
            EngineLoop.RunFrames(120);
            Assert.Equal(1, _levelLoads);
            // Both players reach the loading screen in their lobby order.
            Assert.Equal(new[] { human, computer }, loading.players);
        }

        [Fact]
        public void Escape_ClosesTopViewThenOpensGameMenu()
        {
            LoadWorldScene();
            // Both cameras get a pixel stylizer so the retro toggle can be checked on each.
            PixelStylizerCamera worldPixels = GameObject.Find("WorldCamera").AddComponent<PixelStylizerCamera>();
            PixelStylizerCamera battlePixels = GameObject.Find("BattleCamera").AddComponent<PixelStylizerCamera>();
            Make<TmpViewsManager>("TmpViewsManager");
            GameObject saveEntry = new GameObject("SaveEntry");
            GameMenuView menu = View<GameMenuView>(x =>
            {
                // saveEntry is hidden when the menu opens during a battle.
                x.viewsToDisableOnBattle = new List<GameObject> { saveEntry };
                x.retroToggle = Make<Toggle>("Retro", x.transform);
                x.retroToggle.onValueChanged.AddListener(x.SetRetroMode);
            }, false);
            OptionsView options = Options();
            // Five frames let the views start before the first press.
            EngineLoop.RunFrames(5);

            // With no view open, Escape opens the game menu.
            Escape();
            Assert.True(menu.gameObject.activeSelf);
            options.Open();
            // No idle frames after this close, so the next press falls inside the close delay.
            Escape(0);
            Assert.False(options.gameObject.activeSelf);
            Assert.True(menu.gameObject.activeSelf);

            // One close per sleepBeforeNextClose (0.05 s): a press in the next frame is ignored.
            Escape();
            Assert.True(menu.gameObject.activeSelf);
            // The default frames of the previous press let the delay pass, so this one closes the
            // menu.
            Escape();
            Assert.False(menu.gameObject.activeSelf);

            // In battle the menu opens without the entries that only work on the map.
            GameManager.Instance.currentGameState = GameState.Battle;
            Escape();
            Assert.False(saveEntry.activeSelf);

            // The one toggle turns both pixel cameras on and off together.
            menu.retroToggle.isOn = true;
            Assert.True(worldPixels.enabled && battlePixels.enabled);
            menu.retroToggle.isOn = false;
            Assert.False(worldPixels.enabled || battlePixels.enabled);
            menu.retroToggle.isOn = true;
            // SaveSettings writes the settings file, which is read back here to confirm retro mode
            // was kept.
            menu.SaveSettings();
            Assert.True(JsonUtility.FromJson<Settings>(File.ReadAllText(SettingsFile)).retroMode);
        }

        [Fact]
        public void Options_ChangedSettingsAreStored()
        {
            OptionsView options = Options();
            GameSpeedMenuView speedMenu = Make<GameSpeedMenuView>("Speed");
            var pushed = new List<float>();
            // Records every value pushed through the worldSpeed event.
            Utils.EntitySpeed entity = View<Utils.EntitySpeed>(x => x.eventName = "worldSpeed");
            entity.entitySpeedEvent.AddListener(pushed.Add);

            options.Open();
            // Defaults: all three toggles on, indicator on Units, and the second speed button
            // selected.
            Assert.True(options.showTips.isOn && options.showDialogsToggle.isOn && options.showTauntToggle.isOn);
            Assert.Equal((int)UnitIndicatorType.Units, options.unitIndicator.value);
            Assert.True(options.worldSpeed[1].button.selected);
            Assert.False(options.worldSpeed[0].button.selected);

            options.showTips.isOn = false;
            options.showTauntToggle.isOn = false;
            // Index 2 is stored as UnitIndicatorType.None, as asserted below.
            options.unitIndicator.value = 2;
            // Clicking the first speed button selects it and deselects the second.
            options.worldSpeed[0].button.Button.onClick.Invoke();
            // After these two speed changes, the stored and pushed world speed is 10.
            speedMenu.WorldSpeedValueChanged(15);

            Settings settings = SettingsManager.Settings;
            Assert.False(settings.showTips || settings.showTaunts);
            Assert.True(settings.showDialogs);
            Assert.Equal(UnitIndicatorType.None, settings.unitIndicatorType);
            Assert.True(options.worldSpeed[0].button.selected);
            Assert.False(options.worldSpeed[1].button.selected);
            Assert.Equal(10f, settings.worldSpeed);
            Assert.Equal(10f, pushed.Last());
        }

        [Fact]
        public void AudioAndGraphics_SlidersAndDropdownsApply()
        {
            var sliders = new Dictionary<string, Slider>();
            AudioOptionsView audio = View<AudioOptionsView>(x =>
            {
                x.masterMixer = new UnityEngine.Audio.AudioMixer();
                foreach (string field in new[] { "masterSlider", "sfxAudioSlider", "musicAudioSlider", "environmentAudioSlider", "dialogsAudioSlider", "uiVolumeAudioSlider" })
                {
                    sliders[field] = Make<Slider>(field, x.transform);
                    TestWorld.Set(x, field, sliders[field]);
                }

                // Only the master and music sliders are wired to the view's handlers.
                sliders["masterSlider"].onValueChanged.AddListener(x.Master);
                sliders["musicAudioSlider"].onValueChanged.AddListener(x.Music);
            }, false);
            GraphicsView graphics = View<GraphicsView>(x =>
            {
                x.resolutionDropdown = Make<Dropdown>("Resolution", x.transform);
                x.fullscreenDropdown = Make<Dropdown>("FullScreen", x.transform);
            });
            Dropdown quality = Make<Dropdown>("Quality", graphics.transform);
            quality.AddOptions(new List<string> { "Low", "Medium", "High" });
            quality.onValueChanged.AddListener(graphics.SetQuality);
            EngineLoop.RunFrame();

            audio.Open();
            // Default master volume is 0.5, and the mixer gets Log10(0.5) × 50 ≈ -15.05.
            Assert.Equal(0.5f, sliders["masterSlider"].value);
            Assert.True(audio.masterMixer.GetFloat("MasterVolume", out float master));
            Assert.Equal(Mathf.Log10(0.5f) * 50, master, 3);
            sliders["masterSlider"].value = 0.1f;
            sliders["musicAudioSlider"].value = 0.456f;
            audio.masterMixer.GetFloat("MasterVolume", out master);
            // 0.1 gives Log10(0.1) × 50 = -1 × 50 = -50.
            Assert.Equal(-50f, master, 3);
            Assert.Equal(0.1f, SettingsManager.Settings.dradariaAudioSettings.masterAudio);
            Assert.Equal(0.456f, SettingsManager.Settings.dradariaAudioSettings.musicAudio);

            // The resolution dropdown starts on index 2; index 0 is 1280 x 720 60Hz.
            Assert.Equal(2, graphics.resolutionDropdown.value);
            Assert.Equal("1280 x 720 60Hz", graphics.resolutionDropdown.options[0].text);
            graphics.resolutionDropdown.value = 0;
            graphics.fullscreenDropdown.value = (int)FullScreenMode.Windowed;
            // Apply pushes the chosen resolution and window mode to Screen.
            graphics.Apply();
            Assert.Equal(1280, Screen.width);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            // The quality index goes straight to QualitySettings.
            quality.value = 2;
            Assert.Equal(2, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void SaveAndLoadMenus_SaveListLoadAndDelete()
        {
            LoadWorldScene();
            // A person saves and loads on their own turn.
            GameManager.Instance.players[0].playerData.isAi = false;
            // One row prefab is shared by the save and load menus.
            SaveItemView row = Prefab("SaveRow").AddComponent<SaveItemView>();
            row.saveName = Text(row.transform);
            row.mapName = Text(row.transform);
            row.mapImage = Image(row.transform);
            row.background = Image(row.transform);
            // The save menu comes from the loaded scene; only its row prefab, row parent and load
            // button are filled in here.
            SaveMenuView saves = SaveMenuView.Instance;
            saves.saveItemPrefab = row;
            saves.saveItemsTransform = saves.transform;
            saves.loadButton = Make<Button>("Load", saves.transform);
            LoadMenuView loads = View<LoadMenuView>(x =>
            {
                x.saveItemPrefab = row;
                x.saveItemsTransform = x.transform;
                x.loadButton = Make<Button>("Load", x.transform);
                x.showLoad = Make<RectTransform>("Loading", x.transform).gameObject;
            }, false);
            EngineLoop.RunFrames(2);

            saves.Open();
            // No saves exist yet.
            Assert.Empty(saves.GetComponentsInChildren<SaveItemView>());
            // Saving adds a QuickSave row named after the scene's map.
            saves.Save();
            SaveItemView saved = saves.GetComponentsInChildren<SaveItemView>().Single();
            Assert.StartsWith("QuickSave ", saved.saveName.text);
            Assert.Equal("Skirmish", saved.mapName.text);
            // The load button stays disabled until a row is selected.
            Assert.False(saves.loadButton.interactable);
            saved.Select();
            Assert.True(saves.loadButton.interactable);
            saves.Close();

            // Day 5 differs from the saved day 1, so loading visibly restores the date.
            TurnManager.Instance.day = 5;
            loads.Open();
            loads.GetComponentsInChildren<SaveItemView>().Single().Select();
            loads.Load();
            // The loading marker shows one frame after Load and is gone three frames later.
            EngineLoop.RunFrame();
            Assert.True(loads.showLoad.activeSelf);
            EngineLoop.RunFrames(3);
            Assert.False(loads.showLoad.activeSelf);
            Assert.Equal(1, TurnManager.Instance.day);

            loads.GetComponentsInChildren<SaveItemView>().Single().Select();
            // Delete removes both the row and the save file.
            loads.Delete();
            EngineLoop.RunFrame();
            Assert.Empty(loads.GetComponentsInChildren<SaveItemView>());
            Assert.Empty(Directory.GetFiles(Path.Combine(DataPath, "Saves")));
        }

        /// <summary>
        /// Holds Escape for one frame, releases it, then idles framesAfter frames. The default of 5
        /// lets the next press count, as the Escape test shows.
        /// </summary>
        private void Escape(int framesAfter = 5)
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            EngineLoop.RunFrames(framesAfter);
        }

        /// <summary>
        /// Every level loads the scene counted by the constructor's handler.
        /// </summary>
        private static LevelData Level(int id, string title)
        {
            LevelData level = TestWorld.Data<LevelData>(title);
            level.id = id;
            level.title = title;
            level.sceneName = "Level";
            return level;
        }

        /// <summary>
        /// Each hero name becomes a unit with a hero of that name, and the faction gets one castle
        /// named after the fraction.
        /// </summary>
        private static FactionData Faction(Fraction fraction, params string[] heroes)
        {
            return new FactionData
            {
                fraction = fraction,
                units = heroes.Select(x =>
                {
                    UnitData unit = TestWorld.Data<UnitData>(x);
                    unit.hero = TestWorld.Data<HeroData>(x);
                    unit.hero.heroName = x;
                    return unit;
                }).ToList(),
                castles = new List<CastleData> { TestWorld.Data<CastleData>(fraction + " castle") }
            };
        }

        /// <summary>A lobby row whose dropdowns are, in order: type, faction, hero, colour, reward.</summary>
        private static PlayerDataView PlayerRow()
        {
            GameObject row = Prefab("PlayerRow");
            PlayerDataView view = row.AddComponent<PlayerDataView>();
            foreach (string field in new[] { "playerTypeDropdown", "fractionDropdown", "heroDropdown", "colorDropdown", "rewardDropdown" })
            {
                TestWorld.Set(view, field, Make<TMP_Dropdown>(field, row.transform));
            }

            // Reward options in order Random, Artifact, Resource, so index 2 picks a resource.
            TMP_Dropdown reward = TestWorld.Get<TMP_Dropdown>(view, "rewardDropdown");
            reward.options = new[] { "Random", "Artifact", "Resource" }.Select(x => new TMP_Dropdown.OptionData(x)).ToList();
            return view;
        }

        /// <summary>
        /// Two speed buttons with speeds 1 and 2; the second is the one selected by default.
        /// </summary>
        private static OptionsView Options()
        {
            return View<OptionsView>(x =>
            {
                x.showDialogsToggle = Make<Toggle>("Dialogs", x.transform);
                x.showTauntToggle = Make<Toggle>("Taunts", x.transform);
                x.showTips = Make<Toggle>("Tips", x.transform);
                x.unitIndicator = Make<TMP_Dropdown>("Indicator", x.transform);
                ButtonGroupOf(x.transform, out var slow, out var fast);
                x.worldSpeed = new List<SpeedButtonData> { new SpeedButtonData { button = slow, speed = 1 }, new SpeedButtonData { button = fast, speed = 2 } };
            }, false);
        }

        /// <summary>
        /// The group stays inactive while its buttons are added and the ButtonGroupView gets its
        /// list. Activating it afterwards means the view's start-up code already sees both buttons.
        /// </summary>
        private static void ButtonGroupOf(Transform parent, out GroupSelectButton first, out GroupSelectButton second)
        {
            var group = new GameObject("SpeedGroup", typeof(RectTransform));
            group.SetActive(false);
            group.transform.SetParent(parent);
            var buttons = new List<GroupSelectButton>();
            for (var i = 0; i < 2; i++)
            {
                var button = Make<Button>("Speed" + i, group.transform).gameObject.AddComponent<GroupSelectButton>();
                button.bgImage = button.gameObject.AddComponent<Image>();
                buttons.Add(button);
            }

            group.AddComponent<ButtonGroupView>().buttons = buttons;
            group.SetActive(true);
            first = buttons[0];
            second = buttons[1];
        }

        /// <summary>
        /// Includes inactive dropdowns, so the indexes always follow PlayerRow's order.
        /// </summary>
        private static TMP_Dropdown[] Dropdowns(PlayerDataView row) => row.GetComponentsInChildren<TMP_Dropdown>(true);
    }
}
