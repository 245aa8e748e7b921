/*
 * Drives the hero and army panels through their handlers as a player would, and checks both the
 * labels shown and the game state behind them. Each test gets a fresh world from the constructor:
 * a hero with 10 footmen in slot 0 and 3 wolves in slot 1, a Strength statistic starting at 0, and
 * a tips manager and drag canvas already in the scene. Views start empty, and the setup helpers
 * fill in only their named parts. Then methods such as OnPointerDown, OnDrop and the dialog
 * buttons are called directly. Army sizes are read back per slot as seven-entry arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tips;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.Inventories.Artifacts;
using Game.World.Players.Units.UnitSkills;
using Testowe;
using TMPro;
using UI.World;
using UI.World.PlayerUnits;
using UI.World.PlayerUnits.UnitUI.Info;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UI.World.PlayerUnits.UnitUI.Info.Items;
using UI.World.PlayerUnits.UnitUI.Info.Items.Equipment;
using UI.World.PlayerUnits.UnitUI.Info.Items.Inventory;
using UI.World.PlayerUnits.UnitUI.Info.Popouts;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UI.World.PlayerUnits.UnitUI.SkillTrees;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ViewSetup;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    /// <summary>
    /// The hero and army panels, driven as a player does: the info panel, creature slots
    /// (drag, split, dismiss), backpack and equipment, dismissing the hero and the skill tree.
    /// </summary>
    public class ArmyViewTests : EngineTest
    {
        private readonly TestWorld _world;
        private readonly Player _player;
        private readonly CreatureData _footman;
        private readonly CreatureData _wolf;
        private readonly Unit _hero;
        private readonly StatisticsData _strength;

        /// <summary>
        /// Anna's levelTable gives the thresholds the info test reads, and her base Strength of 0
        /// is the baseline the artifact and skill tests add to. Ten frames run after setup so that
        /// the spawned objects have been through the engine loop before any test acts.
        /// </summary>
        public ArmyViewTests()
        {
            _world = new TestWorld();
            _player = TestWorld.Player("Red", false);
            _footman = _world.CreatureData("Footman");
            _wolf = _world.CreatureData("Wolf");
            _strength = TestWorld.Data<StatisticsData>("Strength");
            // Setting the type makes hero.statistics[StatisticsType.Strenght] in the tests refer
            // to this same statistic.
            _strength.statisticsType = StatisticsType.Strenght;
            var anna = _world.HeroData("Anna");
            anna.levelTable = new[] { 100f, 300f, 600f };
            anna.baseStatistics.values.Add(new StatisticsValue(0, _strength));
            _hero = _world.SpawnUnit(_player, anna, (_footman, 10), (_wolf, 3));
            new GameObject("Tips").AddComponent<TipsManager>();
            Ui("DragCanvas").AddComponent<DragCanvas>();
            EngineLoop.RunFrames(10);
        }

        /// <summary>
        /// Seven slot views are created under the army view before Init runs, so Init binds the
        /// unit's stacks into them. The Counts arrays in the tests have seven entries to match.
        /// </summary>
        private static List<CreatureSlotView> Slots(Unit unit, Transform parent = null)
        {
            var army = View<UnitCreaturesView>(parent);
            army.slotViews = Enumerable.Range(0, 7)
                .Select(_ => Slot(army.transform))
                .ToList();
            army.Init(unit);
            return army.slotViews;
        }

        /// <summary>The hero panel, closed, with its labels and the named parts.</summary>
        private static UnitInfoView Info(params string[] parts) => View<UnitInfoView>(null, false,
            new[] { "unitPortrait", "skillPointsAvailable", "levelText", "experienceText", "experienceToNextLevelText" }.Concat(parts).ToArray());

        /// <summary>
        /// Reads a slot's stack-size label as shown on screen, so it can be compared with the
        /// model's counts.
        /// </summary>
        private static string Count(CreatureSlotView slot) => Text(slot, "creaturesCount");

        [Fact]
        public void UnitInfo_OpensWithTheHerosLabelsStatisticsAndArmy()
        {
            // Every value is set on the model before the panel opens, so each label checked below
            // must come from OpenUnitInfo.
            _hero.hero.statistics[StatisticsType.Strenght].value = 4;
            _hero.hero.level = 2;
            _hero.hero.experience = 130;
            _hero.skillTree.skillPoints = 2;
            var info = Info("unitName", "statisticsView", "unitCreaturesView");
            var stats = TestWorld.Get<StatisticsView>(info, "statisticsView");
            // The statistics view needs a row prefab with a valueText part, and it builds one row
            // per statistic from it.
            TestWorld.Set(stats, "prefab", Prefab<StatisticsValueView>("valueText"));
            var army = TestWorld.Get<UnitCreaturesView>(info, "unitCreaturesView");
            // One slot is enough to read the first stack, the 10 footmen.
            army.slotViews = new List<CreatureSlotView> { Slot(army.transform) };
            _hero.unitData.unitName = "Anna's army";

            info.OpenUnitInfo(_hero);

            Assert.True(info.gameObject.activeSelf);
            Assert.Equal("Anna's army", Text(info, "unitName"));
            Assert.Equal("2", Text(info, "levelText"));
            Assert.Equal("130", Text(info, "experienceText"));
            // At level 2 with levelTable {100, 300, 600}, the expected experience to the next
            // level is the second entry, 300.
            Assert.Equal("300", Text(info, "experienceToNextLevelText"));
            Assert.Equal("2", Text(info, "skillPointsAvailable"));
            var rows = stats.GetComponentsInChildren<StatisticsValueView>();
            // Rows are picked by their StatisticsData, so the 4 checked here belongs to Strength
            // and not to whichever row comes first.
            Assert.Equal("4", Text(rows.Single(x => x.statisticsValue.statisticsData == _strength), "valueText"));
            Assert.Equal("10", Count(army.slotViews[0]));
        }

        [Fact]
        public void CreatureStacks_DragMovesMergesAndSwapsStacksBetweenArmies()
        {
            // The second army holds only 5 footmen in slot 0 and is spawned with null unit data.
            var other = _world.SpawnUnit(_player, null, (_footman, 5));
            var mine = Slots(_hero);
            var theirs = Slots(other);

            // The stacks are the same creature type, so 5 footmen dropped on 10 merge into 15, and
            // the source slot becomes null.
            DragOnto(theirs[0], mine[0]);
            Assert.Equal(new[] { 15, 3, 0, 0, 0, 0, 0 }, Counts(_hero));
            Assert.Null(other.creatures[0]);
            Assert.Equal("15", Count(mine[0]));

            EngineLoop.RunFrames(10);
            // The wolves move into the empty slot 3. They are then dropped on the 15 footmen, a
            // different type, so the two stacks swap and give {3, 0, 0, 15, ...}.
            DragOnto(mine[1], mine[3]);
            EngineLoop.RunFrames(10);
            DragOnto(mine[3], mine[0]);
            Assert.Equal(new[] { 3, 0, 0, 15, 0, 0, 0 }, Counts(_hero));
            Assert.Same(_wolf, _hero.creatures[0].creatureData);

            // The wolves may leave the hero (two stacks); the hero's last stack may not.
            EngineLoop.RunFrames(10);
            // The merge left slot 0 of the other army empty, so the wolves move there and their
            // unit becomes the other army.
            DragOnto(mine[0], theirs[0]);
            Assert.Same(other, other.creatures[0].unit);
            EngineLoop.RunFrames(10);
            // The footmen are now the hero's only stack, so this drop is refused and both armies
            // keep their counts.
            DragOnto(mine[3], theirs[1]);
            Assert.Equal(new[] { 0, 0, 0, 15, 0, 0, 0 }, Counts(_hero));
            Assert.Equal(new[] { 3, 0, 0, 0, 0, 0, 0 }, Counts(other));
        }

        [Fact]
        public void SplitStack_ShiftClickOpensTheDialogAndSplitMakesANewStack()
        {
            var view = View<SplitUnitView>(null, false, "icon1", "icon2", "title", "slider", "leftCount", "splitCount");
            var mine = Slots(_hero);
            EngineLoop.RunFrame();

            Input.SetKey(KeyCode.LeftShift, true);
            // Shift is held only around the pointer-down, so the modifier is read at that moment.
            mine[0].OnPointerDown(Pointer());
            Input.SetKey(KeyCode.LeftShift, false);
            Assert.True(view.gameObject.activeSelf);
            // A stack of 10 can give away at most 9, so at least one footman stays behind.
            Assert.Equal(9, TestWorld.Get<Slider>(view, "slider").maxValue);
            EngineLoop.RunFrame();
            // The labels checked next show that two Inc calls leave 7 and move 3 to the split
            // side.
            view.Inc();
            view.Inc();
            Assert.Equal("7", Text(view, "leftCount"));
            Assert.Equal("3", Text(view, "splitCount"));

            // The new stack of 3 lands in slot 2, the first empty slot, because slots 0 and 1 hold
            // the footmen and the wolves.
            view.Split();
            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(new[] { 7, 3, 3, 0, 0, 0, 0 }, Counts(_hero));
            Assert.Equal("7", Count(mine[0]));

            // A split handle (DragSlot) dropped on an empty slot takes its amount there.
            var handle = Ui("SplitHandle").AddComponent<DragSlot>();
            handle.parent = mine[0];
            handle.amount = 2;
            // The handle takes 2 from its parent slot 0 (7 becomes 5) and makes a footman stack of
            // 2 in slot 4, owned by the hero.
            mine[4].OnDrop(Pointer(handle.gameObject));
            Assert.Equal(new[] { 5, 3, 3, 0, 2, 0, 0 }, Counts(_hero));
            Assert.Same(_footman, _hero.creatures[4].creatureData);
            Assert.Same(_hero, _hero.creatures[4].unit);
        }

        [Fact]
        public void DismissStack_DeleteClickOpensTheDialogAndDeleteEmptiesTheSlot()
        {
            var view = View<DeleteUnitView>(null, false, "image", "count");
            // The container and the delete button start inactive and are enabled only after their
            // slot lists and links are assigned.
            var container = Ui("Army", null, false).AddComponent<CreatureSlotViewContainer>();
            container.creatureSlotViews = Slots(_hero, container.transform);
            container.gameObject.SetActive(true);
            var button = View<CreatureDeleteSlot>(null, false);
            button.gameObject.AddComponent<MultiImageButton>();
            button.creatureSlotViewContainer = container;
            button.gameObject.SetActive(true);
            // A plain pointer-down, with no key held, makes slot 1, the 3 wolves, the container's
            // selected slot.
            container.creatureSlotViews[1].OnPointerDown(Pointer());
            Assert.Same(container.creatureSlotViews[1], container.selectedCreatureSlotView);

            // The dialog shows the selected stack's size, 3. Delete then empties slot 1 and leaves
            // the footmen in slot 0.
            button.DeleteUnits();
            Assert.Equal("3", Text(view, "count"));
            view.Delete();
            Assert.False(view.gameObject.activeSelf);
            Assert.Equal(new[] { 10, 0, 0, 0, 0, 0, 0 }, Counts(_hero));

            // The hero's last living stack cannot be dismissed, with Delete held either.
            Input.SetKey(KeyCode.Delete, true);
            container.creatureSlotViews[0].OnPointerDown(Pointer());
            Input.SetKey(KeyCode.Delete, false);
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void EquipArtifact_DoubleClicksMoveItBetweenBackpackAndSlot()
        {
            _hero.equipment.Init(_hero);
            var helmet = TestWorld.Data<ArtifactData>("Helmet");
            helmet.type = ArtifactType.Helmet;
            // The helmet adds 2 Strength, so equipping and unequipping it moves the hero's
            // Strength between 0 and 2. The ring gets no artifact type.
            helmet.heroStatistics.values.Add(new StatisticsValue(2, _strength));
            _hero.inventory.Add(helmet);
            var ring = TestWorld.Data<ArtifactData>("Ring");
            _hero.inventory.Add(ring);

            var info = Info("unitItemsView");
            var items = TestWorld.Get<UnitItemsView>(info, "unitItemsView");
            Wire(items, "inventoryView", "equipmentView", "unitImage");
            var backpack = TestWorld.Get<InventoryView>(items, "inventoryView");
            Wire(backpack, "slotsTransform");
            // Two backpack slots, for the helmet and the ring, are built under the inventory's
            // slotsTransform. The helmet slot starts inactive and is enabled once its slotType is
            // set.
            var bag = Enumerable.Range(0, 2).Select(_ => View<ArtifactInventorySlotView>(TestWorld.Get<RectTransform>(backpack, "slotsTransform"), "icon", "background")).ToList();
            var equipment = TestWorld.Get<EquipmentView>(items, "equipmentView");
            Wire(equipment, "slotsTransform");
            var head = View<EquipmentSlotView>(TestWorld.Get<RectTransform>(equipment, "slotsTransform"), false, "icon", "background");
            head.slotType = EquipmentSlotType.Helmet;
            head.gameObject.SetActive(true);
            // Double clicks are wired by hand here: the backpack slots call InventoryDoubleClick
            // and the helmet slot calls EquipmentDoubleClick.
            bag.ForEach(x => x.doubleClick.AddListener(items.InventoryDoubleClick));
            head.doubleClick.AddListener(items.EquipmentDoubleClick);

            info.OpenUnitInfo(_hero);
            // The helmet was added to the backpack first, so opening the panel shows slot 0's
            // icon.
            Assert.True(TestWorld.Get<Image>(bag[0], "icon").gameObject.activeSelf);

            // A pointer event with two clicks counts as a double click. The helmet leaves backpack
            // slot 0 and Strength rises from 0 to 2.
            bag[0].OnPointerClick(Pointer(clicks: 2));
            Assert.Same(helmet, _hero.equipment[EquipmentSlotType.Helmet].Item);
            Assert.Null(_hero.inventory.slots[0].item);
            Assert.Equal(2, _hero.hero.statistics[StatisticsType.Strenght].value);

            // Double-clicking the helmet slot reverses this: the helmet goes back to backpack slot
            // 0 and Strength returns to 0.
            head.OnPointerClick(Pointer(clicks: 2));
            Assert.Null(_hero.equipment[EquipmentSlotType.Helmet].Item);
            Assert.Same(helmet, _hero.inventory.slots[0].item);
            Assert.Equal(0, _hero.hero.statistics[StatisticsType.Strenght].value);

            // Two backpack items dropped on each other trade places.
            DragOnto(bag[1], bag[0]);
            Assert.Same(ring, _hero.inventory.slots[0].item);
            Assert.Same(helmet, _hero.inventory.slots[1].item);

            // Dragged onto the helmet slot, it goes back on; an empty slot dragged there changes nothing.
            DragOnto(bag[1], head);
            Assert.Same(helmet, _hero.equipment[EquipmentSlotType.Helmet].Item);
            DragOnto(bag[1], head);
            Assert.Same(helmet, _hero.equipment[EquipmentSlotType.Helmet].Item);
        }

        [Fact]
        public void KillUnit_ConfirmedKillRemovesTheHeroAndClosesItsPanel()
        {
            var popout = View<KillUnitPopout>(null, false);
            var info = Info();
            // The panel is opened on the hero first, so KillUnit has a unit to act on.
            info.OpenUnitInfo(_hero);

            info.KillUnit();
            Assert.True(popout.gameObject.activeSelf);
            popout.Kill();
            // One frame passes after Kill before the panels, the hero and the player's units are
            // checked.
            EngineLoop.RunFrame();

            Assert.False(popout.gameObject.activeSelf);
            Assert.False(info.gameObject.activeSelf);
            Assert.True(_hero == null);
            // The list ends empty because the hero was the only unit spawned for this player.
            Assert.Empty(_player.GetUnits());
        }

        [Fact]
        public void SkillTree_LearningASkillSpendsPointsAfterConfirmation()
        {
            // Levels cost 1 and then 2 points, and the single statisticsPerLevel entry gives 3
            // Strength at level 1.
            var skill = TestWorld.Data<HeroStatisticsUnitSkill>("Might");
            skill.maxLevel = 2;
            skill.upgradeCost = new List<int> { 1, 2 };
            skill.statisticsPerLevel = new List<Statistics> { new Statistics() };
            skill.statisticsPerLevel[0].values.Add(new StatisticsValue(3, _strength));
            // The skill tree is replaced on unitData and Init is run again, so the hero's
            // skillTree starts with these 2 points.
            _hero.unitData.skillTree = new UnitSkillContainer
            {
                skillPoints = 2,
                unitSkillTrees = new List<UnitSkillTree> { new UnitSkillTree { title = "War", unitSkillBranches = { new UnitSkillBranch { unitSkills = { skill } } } } }
            };
            _hero.Init(_hero.unitData);

            // The view chain is built from prefabs: a skill view prefab goes into a branch prefab,
            // which goes into the tree view, which the container lists.
            var skillView = Prefab<UnitSkillView>();
            skillView.gameObject.AddComponent<MultiImageButton>();
            Wire(skillView, "level", "background", "foreground", "pointsBackground");
            var branchView = Prefab<SkillTreeBranchView>();
            TestWorld.Set(branchView, "unitSkillViewPrefab", skillView);
            var container = View<SkillTreeContainerView>(null, false, "heroName", "availablePoints");
            var treeView = View<SkillTreeView>(container.transform, "icon", "border", "title", "level", "branchesTransform");
            TestWorld.Set(treeView, "skillTreeBranchViewPrefab", branchView);
            TestWorld.Set(container, "skillTreeViews", new List<SkillTreeView> { treeView });
            var confirm = View<SkillTreeConfirmationView>(null, false);

            var info = Info();
            info.OpenUnitInfo(_hero);
            info.OpenSkillTree();
            Assert.False(info.gameObject.activeSelf);
            Assert.True(container.gameObject.activeSelf);
            var learn = treeView.GetComponentInChildren<UnitSkillView>();
            // Before learning, the label reads 0 of maxLevel 2, and the button is interactable
            // because 2 points cover the cost of 1.
            Assert.Equal("0/2", learn.level.text);
            Assert.True(learn.GetComponent<MultiImageButton>().interactable);

            // Learn only opens the confirmation; nothing is spent until Accept.
            learn.Learn();
            Assert.True(confirm.gameObject.activeSelf);
            confirm.Accept();
            EngineLoop.RunFrame();

            // After one level there are 2 - 1 = 1 point left and Strength is 0 + 3 = 3. One point
            // does not cover the next cost of 2, so the button is expected to become
            // non-interactable.
            Assert.Equal(1, _hero.skillTree.skillPoints);
            Assert.Equal(3, _hero.hero.statistics[StatisticsType.Strenght].value);
            Assert.Equal("1", Text(container, "availablePoints"));
            Assert.Equal("1", Text(treeView, "level"));
            Assert.Equal("1/2", learn.level.text);
            Assert.False(learn.GetComponent<MultiImageButton>().interactable);
        }
    }
}
