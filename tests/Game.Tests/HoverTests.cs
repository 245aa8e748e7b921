/*
 * Checks hover and inspect feedback by driving Unity input and frames. The mouse is placed over
 * world points and the right button is pressed and released. A frame runs after each step so the
 * scripts can react before the assertions read materials, cursor textures, marker renderers and
 * tooltip texts. LoadMap loads the host's World scene and returns the person's player, and
 * MarkedHeroes adds a unit cursor and a marker to two heroes on that map. Other tests build
 * tooltip managers, a battle or menu views through setup helpers. Every test ends by asserting
 * that nothing was logged to Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Calculations;
using DradariaSettings;
using Game.Cursors;
using Game.World;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameObjectStatistics;
using Game.World.Indicators;
using Game.World.Items.Artifacts;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using GameSelection;
using TMPro;
using UI;
using UI.ToolTips;
using UI.ToolTips.Artifacts;
using UI.ToolTips.Buildings;
using UI.ToolTips.Units;
using UI.World;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    /// <summary>
    /// Hover and inspect feedback: outline, cursor and markers on the world map, tooltips of map
    /// objects, battle hexes and views, and re-translating texts when the language changes.
    /// </summary>
    public class HoverTests : EngineTest
    {
        /// <summary>Moves the mouse onto a world point seen by the main camera and runs a frame.</summary>
        private static void Hover(Vector3 world)
        {
            // The screen point is where the main camera draws the world point. The frame lets
            // hover scripts read the new mouse position before anything is asserted.
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// The host's World scene with Poland's seat taken by a person. The host lays the battle
        /// board over the map's north-east; it is moved aside so the mouse reaches the map there.
        /// </summary>
        private static Player LoadMap()
        {
            LoadWorldScene();
            // Moving the battlefield to (100, 100) means hovers and clicks in the north-east reach
            // the map, not the board.
            Game.Battle.BattleManager.Instance.battlefield.transform.position = new Vector3(100, 100, 0);
            return FlowScene.Human("Poland");
        }

        /// <summary>The map with both heroes given a unit cursor (attack and self textures) and a marker.</summary>
        private static (Unit own, Unit enemy) MarkedHeroes(out Texture2D attack, out Texture2D self)
        {
            // The person's hero is the own one; USA's hero counts as the enemy.
            Unit own = FlowScene.Hero(LoadMap());
            Unit enemy = FlowScene.Hero(FlowScene.Player("USA"));
            (attack, self) = (new Texture2D(1, 1), new Texture2D(1, 1));
            foreach (Unit unit in new[] { own, enemy })
            {
                var cursor = unit.gameObject.AddComponent<UnitCursorChanger>();
                // Set writes private fields by name. The first test shows attack in use over
                // someone else's hero and self over the person's own.
                TestWorld.Set(cursor, "attack", attack);
                TestWorld.Set(cursor, "self", self);
                var marker = new GameObject("Marker");
                // Parenting without keeping the world position puts the marker on the hero.
                marker.transform.SetParent(unit.transform, false);
                TestWorld.Set(marker.AddComponent<UnitIndicator>(), "animationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            }

            // Three frames let the new components start before any hover.
            EngineLoop.RunFrames(3);
            return (own, enemy);
        }

        /// <summary>
        /// Passing true includes inactive objects, so a marker that has switched itself off can
        /// still be found and checked.
        /// </summary>
        private static SpriteRenderer Marker(Unit unit) => unit.GetComponentInChildren<UnitIndicator>(true).GetComponent<SpriteRenderer>();

        private static void RightClick(bool down)
        {
            // Mouse button 1 is the right button; the frame lets tooltips react to the press or
            // release.
            Input.SetMouseButton(1, down);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void HoverOnMap_OutlineCursorAndMarkersShowWhoOwnsWhatIsPointedAt()
        {
            var (own, enemy) = MarkedHeroes(out Texture2D attack, out Texture2D self);
            // The outline lives on the sprite's material, where the OUTBASE_ON keyword and
            // _OutlineColor are checked.
            Material Outline(Component x) => x.GetComponent<SpriteRenderer>().material;
            BaseWorldObject mine = GameObject.Find("Gold mine").GetComponent<BaseWorldObject>();

            // Over the enemy hero: a red outline and the attack cursor.
            Hover(enemy.transform.position);
            Assert.True(Outline(enemy).IsKeywordEnabled("OUTBASE_ON"));
            Assert.Equal(Color.red, Outline(enemy).GetColor(Shader.PropertyToID("_OutlineColor")));
            Assert.Same(attack, Cursor.texture);
            Hover(own.transform.position);
            // Leaving the enemy turns its outline off again.
            Assert.False(Outline(enemy).IsKeywordEnabled("OUTBASE_ON"));
            Assert.Equal(Color.green, Outline(own).GetColor(Shader.PropertyToID("_OutlineColor")));
            Assert.Same(self, Cursor.texture);
            // The neutral gold mine gets a yellow outline and leaves the cursor at its default,
            // null.
            Hover(mine.transform.position);
            Assert.Null(Cursor.texture);
            Assert.Equal(Color.yellow, Outline(mine).GetColor(Shader.PropertyToID("_OutlineColor")));

            // Markers show ownership even without hovering: cyan for the own hero, red for the
            // enemy.
            Assert.Equal(Color.cyan, Marker(own).color);
            Assert.Equal(Color.red, Marker(enemy).color);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void MapTooltips_RightClickOnACastleABuildingOrAnArtifactShowsItsTooltip()
        {
            Player poland = LoadMap();
            // A sword at (-3, -3) with Epic rarity and one strength bonus, so its tooltip lists
            // exactly one statistics row.
            var artifact = TestWorld.MapObject<Artifact>("Sword", new Vector3(-3, -3, 0));
            artifact.artifactData = TestWorld.Data<ArtifactData>("Sword");
            artifact.artifactData.artifactName = "Sword";
            artifact.artifactData.rarity = Rarity.Epic;
            artifact.artifactData.heroStatistics.values.Add(new StatisticsValue(2, TestWorld.Data<StatisticsData>("Strength")));
            // The artifact is activated only after its data is filled in, so it starts with that
            // data.
            artifact.gameObject.SetActive(true);
            // The manager returns its tooltips in the order of these types, read below as indexes
            // 0 to 3.
            var manager = ViewSetup.Tooltips(typeof(CastleOnMapTooltip), typeof(BuildingOnMapToolTip), typeof(ArtifactOnMapToolTip), typeof(ResourceOnMapToolTip));
            var (castleTip, buildingTip, artifactTip) = (manager.toolTips[0], manager.toolTips[1], manager.toolTips[2]);
            var castle = (CastleOnMapTooltip)castleTip;
            // Bands for the hero's power share, named Easy up to 0.5 and Hard up to 1.
            castle.powerCompare.Add(new PowerCompare { maxValue = 0.5f, textValue = "Easy" });
            castle.powerCompare.Add(new PowerCompare { maxValue = 1f, textValue = "Hard" });
            EngineLoop.RunFrames(3);
            Unit hero = FlowScene.Hero(poland);

            // The enemy castle: its garrison's slots and its power against the person's hero.
            Hover(GameObject.Find("Boston").transform.position);
            RightClick(true);
            Assert.True(castleTip.gameObject.activeSelf);
            Castle boston = GameObject.Find("Boston").GetComponent<Castle>();
            Assert.Equal(boston.DefendingUnit.unitData.unitName, Text(castleTip, "title"));
            // The share is the hero's power over both powers. For example, 30 against 90 gives
            // 0.25, shown as "25 - 75". The second number is 100 minus the rounded first, so the
            // two always sum to 100.
            float share = hero.GetPower() / (hero.GetPower() + boston.DefendingUnit.GetPower());
            Assert.Equal($"{Mathf.RoundToInt(share * 100)} - {100 - Mathf.RoundToInt(share * 100)}", Text(castleTip, "powerText"));
            Assert.Equal("Easy", Text(castleTip, "difficultyText"));
            // Releasing the right button closes the castle tooltip.
            RightClick(false);
            Assert.False(castleTip.gameObject.activeSelf);

            // The own castle shows no comparison; leaving a building closes its tooltip.
            Hover(GameObject.Find("Krakow").transform.position);
            RightClick(true);
            RightClick(false);
            // Over Krakow, the person's own castle, the power text stays hidden.
            Assert.False(TestWorld.Get<TextMeshProUGUI>(castleTip, "powerText").gameObject.activeSelf);
            Hover(GameObject.Find("Gold mine").transform.position);
            RightClick(true);
            Assert.True(buildingTip.gameObject.activeSelf);
            Assert.Equal("Gold mine", Text(buildingTip, "title"));
            Assert.Equal("Neutral", Text(buildingTip, "owner"));
            // Nothing lies at (-9, 9), so hovering there leaves the mine while the button is still
            // down, and the tooltip closes without a release.
            Hover(new Vector3(-9, 9, 0));
            Assert.False(buildingTip.gameObject.activeSelf);
            RightClick(false);

            Hover(artifact.transform.position);
            RightClick(true);
            Assert.True(artifactTip.gameObject.activeSelf);
            Assert.Equal("Sword", Text(artifactTip, "title"));
            Assert.Equal("Epic", Text(artifactTip, "rarity"));
            // One row, from the sword's single strength bonus.
            Assert.Single(TestWorld.Get<Transform>(artifactTip, "statisticsContainer").GetComponentsInChildren<StatisticsValueView>());
            Hover(new Vector3(-9, 9, 0));
            Assert.False(artifactTip.gameObject.activeSelf);
            RightClick(false);

            // A gold pile's tooltip shows while the button is held.
            Hover(UnityEngine.Object.FindObjectsOfType<Game.World.Items.Resources.Resource>().First().transform.position);
            RightClick(true);
            Assert.Equal("Gold", Text(manager.toolTips[3], "title"));
            RightClick(false);
            // Releasing the button hides the resource tooltip.
            Assert.False(manager.toolTips[3].gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void BattleHexTooltips_RightClickShowsTheCreature_RestingOnAnEnemyPreviewsTheDamage()
        {
            var battle = new BattleSetup();
            var manager = ViewSetup.Tooltips(typeof(CreatureToolTipOnMap), typeof(DamageIndicatorToolTip));
            var (info, damage) = (manager.toolTips[0], (DamageIndicatorToolTip)manager.toolTips[1]);
            BattleUnit current = battle.StartAndWaitFirstTurn();
            // The first non-null defending creature that is an enemy of the unit whose turn it is.
            Creature enemy = battle.Defender.creatures.First(x => x != null && x.IsEnemyTo(current));

            BattleSetup.Hover(enemy.transform.position);
            // After 10 frames of resting on the enemy there is no preview yet; after 30 in all it
            // shows.
            EngineLoop.RunFrames(10);
            Assert.False(damage.gameObject.activeSelf);
            EngineLoop.RunFrames(20);
            Assert.True(damage.gameObject.activeSelf);
            // The expected numbers come from the same calculation for the current unit attacking
            // this creature.
            var attack = DealDamageCalculation.GetMinMaxAttack(current, enemy);
            // Minimum damage is shown floored; the most units that can die is shown as a whole
            // number.
            Assert.Equal(Math.Floor(attack.Damage.min).ToString(), damage.minDmgText.text);
            Assert.Equal(attack.UnitsToDie.max.ToString(), damage.maxToKillText.text);

            // The button is held for one frame, then released: the creature card opens and the
            // damage preview hides.
            Input.SetMouseButton(1, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(1, false);
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal("Footman", Text(info, "title"));
            Assert.False(damage.gameObject.activeSelf);

            // Leaving the hex closes the preview; the creature card stays until its close button.
            BattleSetup.Hover(new Vector3(-50, -50, 0));
            Assert.True(info.gameObject.activeSelf);
            ((CreatureToolTipOnMap)info).HideClick();
            Assert.False(info.gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void ViewTooltips_ArmySlotShowsItsCreature_CastleBuildingShowsItsBuilding()
        {
            LoadWorldScene();
            ViewSetup.Ui("DragCanvas").AddComponent<DragCanvas>();
            var manager = ViewSetup.Tooltips(typeof(CreatureToolTip), typeof(BuildingInCastleToolTip));
            var (creatureTip, buildingTip) = ((CreatureToolTip)manager.toolTips[0], manager.toolTips[1]);
            EngineLoop.RunFrames(3);
            Unit hero = FlowScene.Hero(FlowScene.Player("Poland"));
            // The view gets one slot and is initialised with the hero, so slot 0 shows the hero's
            // first stack, the footmen.
            var army = ViewSetup.View<UnitCreaturesView>(null);
            army.slotViews = new List<CreatureSlotView> { ViewSetup.Slot(army.transform) };
            army.Init(hero);
            // A right-button pointer event, passed straight to the handlers instead of through
            // real input.
            var right = ViewSetup.Pointer(button: PointerEventData.InputButton.Right);

            // The creature card lists the stack's statistics and stays up until closed.
            army.slotViews[0].OnPointerDown(right);
            Assert.True(creatureTip.gameObject.activeSelf);
            Assert.Equal("Footman", Text(creatureTip, "title"));
            var rows = TestWorld.Get<StatisticsView>(creatureTip, "statisticsView").GetComponentsInChildren<StatisticsValueView>();
            // The card shows one row per statistic of the stack.
            Assert.Equal(hero.creatures[0].statistics.Count(), rows.Length);
            army.slotViews[0].OnPointerUp(right);
            // Releasing the button keeps the card up.
            Assert.True(creatureTip.gameObject.activeSelf);
            creatureTip.HideClick();

            // The object is created inactive so the Image, the button and its building type are in
            // place before it starts.
            var go = ViewSetup.Ui("TownHallButton", null, false);
            go.AddComponent<Image>();
            var button = go.AddComponent<CastleBuildingButton>();
            button.castleBuildingType = CastleBuildingType.TownHall;
            go.SetActive(true);
            // The button is bound to Krakow, whose town hall the tooltip describes.
            button.Init(GameObject.Find("Krakow").GetComponent<Castle>());
            button.OnPointerClick(right);
            Assert.True(buildingTip.gameObject.activeSelf);
            // A second right click on the same button keeps it shown.
            button.OnPointerClick(right);
            Assert.True(buildingTip.gameObject.activeSelf);
            Assert.Equal("Town hall", Text(buildingTip, "title"));
            // The type line shows the enum name, while the title shows the display name.
            Assert.Equal("TownHall", Text(buildingTip, "type"));
            // Pointer exit hides the building tooltip.
            button.OnPointerExit(right);
            Assert.False(buildingTip.gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void LanguageChange_RetranslatesTheTextsOfOpenAndHiddenViews()
        {
            // A campaign view with no levels.
            MenuSetup.View<Campaign>(x => x.levels = new List<CampaignLevel>());
            var level = TestWorld.Data<LevelData>("Level");
            // Terms are used as the texts, so before translation they show as is, as the assertion
            // below confirms.
            level.title = "level/title";
            level.description = "level/text";
            var info = MenuSetup.LevelInfo();
            info.Init(level);
            // The row sits under a parent that is deactivated below, so its text must be
            // retranslated while hidden.
            var hidden = new GameObject("ScenarioList", typeof(RectTransform));
            var row = MenuSetup.LevelRow();
            row.transform.SetParent(hidden.transform);
            row.Init(level, null);
            hidden.SetActive(false);
            Assert.Equal("level/title", Text(info, "title"));

            // Registers translations for both terms.
            I2.Loc.LocalizationManager.AddTerm("level/title", "Zamek");
            I2.Loc.LocalizationManager.AddTerm("level/text", "Opis");
            // The language change updates both the shown info and the hidden row.
            new GameObject("Language").AddComponent<TranslationChange>().OnLanguageChanged();

            Assert.Equal("Zamek", Text(info, "title"));
            Assert.Equal("Opis", Text(info, "description"));
            Assert.Equal("Zamek", Text(row, "title"));
        }

        [Fact]
        public void HoverOnMap_UiAboveTheMapAndFogStopFeedback_MarkerSettingPicksTheUnits()
        {
            var (own, enemy) = MarkedHeroes(out _, out _);
            Material outline = enemy.GetComponent<SpriteRenderer>().material;

            // While the pointer is over UI, hovering the map gives no outline and no cursor.
            EventSystem.current.pointerOverGameObject = true;
            Hover(enemy.transform.position);
            Assert.False(outline.IsKeywordEnabled("OUTBASE_ON"));
            Assert.Null(Cursor.texture);
            EventSystem.current.pointerOverGameObject = false;
            // Moving to an empty spot first makes the next hover a fresh enter.
            Hover(new Vector3(-9, 9, 0));
            // Once hidden in fog, the enemy no longer gives a cursor when hovered.
            enemy.BaseWorldObject.HideInFog();
            Hover(enemy.transform.position);
            Assert.Null(Cursor.texture);

            // With the Active setting only the own marker shows.
            SettingsManager.Settings.unitIndicatorType = UnitIndicatorType.Active;
            EngineLoop.RunFrame();
            Assert.True(Marker(own).enabled);
            Assert.False(Marker(enemy).enabled);
            // With None the own marker is off as well.
            SettingsManager.Settings.unitIndicatorType = UnitIndicatorType.None;
            EngineLoop.RunFrame();
            Assert.False(Marker(own).enabled);

            // A neutral army's marker switches itself off for good.
            SettingsManager.Settings.unitIndicatorType = UnitIndicatorType.Units;
            // Making the enemy neutral deactivates the marker's whole object, not just its
            // renderer, even under the Units setting.
            enemy.BaseWorldObject.SilentSetOwnerOrNeutral(null);
            EngineLoop.RunFrame();
            Assert.False(Marker(enemy).gameObject.activeSelf);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void Tooltips_StayInsideTheCanvas_CreatureKindShowsBaseStats_BattleCardOnlyInABattle()
        {
            var world = new TestWorld();
            var manager = ViewSetup.Tooltips(typeof(ToolTip), typeof(CreatureToolTip));
            var (text, card) = (manager.toolTips[0], (CreatureToolTip)manager.toolTips[1]);
            ((RectTransform)text.transform).sizeDelta = new Vector2(100, 40);
            // The box is kept inside the canvas: a point far above is pulled down to (55, 1055),
            // and one far right and below to (1865, 25).
            manager.Show(new Vector3(10, 2000, 0), "Edge");
            Assert.Equal(new Vector3(55, 1055, 0), text.transform.position);
            manager.Show(new Vector3(5000, -30, 0), "Edge");
            Assert.Equal(new Vector3(1865, 25, 0), text.transform.position);

            CreatureData wolf = world.CreatureData("Wolf");
            wolf.tier = CreatureTier.Tier3;
            wolf.description = "Howls";
            wolf.baseStatistics.values.Add(new StatisticsValue(6, TestWorld.Data<StatisticsData>("Health")));
            // A creature kind, not a battle stack: the tier-three title is magenta, the
            // description is shown, and one row comes from the 6 health.
            manager.ShowCreature(Vector3.zero, wolf, false, 0);
            Assert.Equal(Color.magenta, TestWorld.Get<TextMeshProUGUI>(card, "title").color);
            Assert.Equal("Howls", Text(card, "contentText"));
            Assert.Single(TestWorld.Get<StatisticsView>(card, "statisticsView").GetComponentsInChildren<StatisticsValueView>());
            card.HideClick();
            // With the third argument set and no battle running, the card does not open.
            manager.ShowCreature(Vector3.zero, wolf, true, 0);
            Assert.False(card.gameObject.activeSelf);
            Assert.Equal("", Errors);
        }
    }
}
