/*
 * Tests that drive the host's World scene through the WorldMapSetup base: each test finds or
 * places map objects, then acts as the game would, with hero clicks (Click, FlowScene.Click),
 * computer coroutine entries run to their end (RunToEnd), and day ends (PassDays). It then checks
 * owners, gold, hero stats, quest states and which objects were shown or destroyed. Human,
 * Computer, their heroes and Gold come from the base constructor; gold checks compare against a
 * snapshot taken before the act, so scene income the test does not control cancels out. Computer
 * entries only take effect once ComputersTurn has made the computer the current player.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Actions;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.BattleUnits.Modifiers.Skills;
using Game.Battle.BattleUnits.Calculations;
using Game.GameEvents.DialogEvent;
using Game.GameEvents.WorldEvents;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Buildings.ExperienceBuildings;
using Game.World.Buildings.LevelBuildings;
using Game.World.Buildings.ManaRegenBuildings;
using Game.World.Buildings.RandomResourceBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.Buildings.RewardBuildings;
using Game.World.Buildings.UnitModifierBuildings;
using Game.World.Cameras;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Items.Resources;
using Game.World.Quests;
using Game.World.Quests.QuestTasks;
using Game.World.Quests.QuestTasks.QuestTaskObjectives;
using Game.World.Quests.Ui;
using Game.World.Rewards;
using Game.World.Players.Units;
using Game.World.Players.Units.UnitSkills;
using Game.World.Players.Units.UnitSkills.UtilUnitSkills;
using Game.World.Spawners;
using TMPro;
using UI.World.BuildingsViews;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// World-map jobs on the host's World scene: capturing buildings and their income, hero
    /// buildings, rewards, map dwellings, quests, scripted events and actions, spawned guards,
    /// the camera and tips.
    /// </summary>
    public class WorldMapTests : WorldMapSetup
    {
        /// <summary>
        /// FindObjectOfType returns one active ResourceBuilding; the capture and income tests treat
        /// it as the scene's guarded mine, which pays 100 gold on capture and at each day end.
        /// </summary>
        private ResourceBuilding Mine => Object.FindObjectOfType<ResourceBuilding>();

        /// <summary>
        /// Unlike ViewSetup.View, the object has no parent and stays inactive, so the view's own
        /// Awake runs only when game code shows it. The tests detect that through activeSelf. Each
        /// name fills that field with a TextMeshProUGUI on a new object of the same name.
        /// </summary>
        private static T View<T>(params string[] texts) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var view = go.AddComponent<T>();
            foreach (var text in texts)
            {
                TestWorld.Set(view, text, new GameObject(text).AddComponent<TextMeshProUGUI>());
            }

            return view;
        }

        /// <summary>
        /// Reads the shared building view's description text, which holds the building's template
        /// ("Got {experience}{level}{mana}") with the placeholder for what was just given replaced
        /// by its amount, or "Empty" after the visit.
        /// </summary>
        private static string Description() => TestWorld.Get<TextMeshProUGUI>(DefaultBuildingView.Instance, "description").text;

        /// <summary>
        /// The dependent-item list starts empty rather than unset, so a test can add to it, as the
        /// bridge test does.
        /// </summary>
        private static QuestTask Task(params QuestTaskObjective[] objectives)
        {
            return new QuestTask { title = "Task", questTaskObjectives = objectives.ToList(), questDependentItems = new List<QuestDependentItem>() };
        }

        /// <summary>
        /// Index 1 is the same player as Computer (players[1]). The mana test shows a computer
        /// hero's OpenBySi has no effect until this is set.
        /// </summary>
        private void ComputersTurn() => TurnManager.Instance.currentPlayerIndex = 1;

        /// <summary>
        /// The computer's coroutine entry fights the mine's garrison and wins: the owner changes
        /// exactly once, the computer's unit becomes the defender, and its hero stays alive and
        /// enters.
        /// </summary>
        [Fact]
        public void CaptureBuilding_ComputerHeroBeatsTheGarrisonAndTakesTheMine()
        {
            var mine = Mine;
            var owners = new List<string>();
            // Records each owner change, so a second change, or a change to some other player
            // first, would fail the equality check below.
            mine.BaseWorldObject.ownerChanged.AddListener((_, owner) => owners.Add(owner.name));
            ComputerHero.transform.position = mine.transform.position;

            // RunToEnd fails the test if the coroutine is still running after its frame budget of
            // 3000 frames.
            RunToEnd(mine.OpenBySi(ComputerHero));

            Assert.Equal(new[] { Computer.name }, owners);
            Assert.Same(Computer, mine.DefendingUnit.Player);
            Assert.Same(ComputerHero, mine.EntranceUnit);
            Assert.True(ComputerHero.isAlive);
            Assert.Equal("", Errors);
        }

        [Fact]
        public void CaptureBuilding_HumanClickOnAGuardedMineStartsABattleAndADrawKeepsOwnerAndGarrison()
        {
            var mine = Mine;
            var neutral = mine.owner;
            var garrison = mine.DefendingUnit;
            // A snapshot of the garrison's creature counts, so the draw can be shown to cost the
            // garrison nothing.
            var counts = TestWorld.Counts(garrison);
            var hero = HumanHero.hero;
            // Priority 10 on the hero; the test then waits for the battle to reach the hero's turn
            // before it casts anything.
            BattleSetup.Stat(hero, Game.World.GameObjectStatistics.StatisticsType.Priority, 10);

            // The hero steps onto the guarded mine and clicks it. Because of the garrison, this
            // starts a battle instead of a capture, and the owner is still the neutral one.
            Click(HumanHero, mine);
            Assert.Equal(GameState.Battle, GameManager.Instance.currentGameState);
            Assert.True(HumanHero.inBattle);
            Assert.Same(neutral, mine.owner);

            // The hero's Brexit spell ends the battle in a draw, which is no win: the mine keeps its owner and garrison.
            var brexit = BattleSetup.NewSpell<Prefabs.Spells.Scripts.BrexitSpell>(1, Game.Battle.BattleUnits.Spells.SpellCastTarget.None, Game.Battle.BattleUnits.Spells.SpellTeamTarget.Player, 0);
            Assert.True(RunUntil(() => Game.Battle.BattleManager.Instance.current == hero));
            // The hero's map position before the battle, checked after the draw to see that it
            // moved and that the grid's walkable flags followed it.
            Vector3 before = HumanHero.transform.position;
            // The cast's callback returns true, so the cast is not held back by that check.
            hero.SpellCaster.Cast(brexit, () => true);
            Assert.True(RunUntil(() => GameManager.Instance.currentGameState == GameState.World));
            Assert.Same(neutral, mine.owner);
            Assert.Same(garrison, mine.DefendingUnit);
            Assert.Equal(counts, TestWorld.Counts(garrison));
            // The hero went home to its castle: the cell it left is free, the one it stands on taken.
            Assert.NotEqual(before, HumanHero.transform.position);
            Assert.True(Cell(before).Walkable);
            Assert.False(Cell(HumanHero.transform.position).Walkable);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// Eight placements, because a garrison may be drawn from either starting unit at random.
        /// Each garrison's name must start with its own data's prefab name plus "(Clone)", the
        /// suffix Instantiate adds, so the prefab and the data always come from the same entry.
        /// </summary>
        [Fact]
        public void Building_ItsGarrisonIsWhollyOneOfItsStartingUnits()
        {
            // Two starting units, each with its own prefab: a garrison is made of one entry's prefab and data.
            var prefab = GameData.Instance.buildingBaseUnitPrefab;
            // A second copy of the base prefab named "Other", so the two entries' garrisons differ
            // by name.
            var other = Object.Instantiate(prefab, prefab.transform.parent);
            other.name = "Other";
            var first = TestWorld.Data<UnitData>("First");
            first.prefab = prefab;
            var second = TestWorld.Data<UnitData>("Second");
            second.prefab = other;

            for (int i = 0; i < 8; i++)
            {
                var building = Place<RandomResourceBuilding>(Spot, x => x.startingUnits = new List<UnitData> { first, second });
                Assert.StartsWith(building.baseDefendingUnit.unitData.prefab.name + "(Clone)", building.baseDefendingUnit.name);
            }
        }

        /// <summary>
        /// Capture pays at once and every day end pays again. A building that lists several incomes
        /// pays one of them at a time.
        /// </summary>
        [Fact]
        public void ResourceBuilding_PaysOnCaptureAndAtEveryDayEnd()
        {
            var mine = Mine;
            // Two listed incomes, 10 and 20 gold; each payment is expected to be one of them, not
            // their sum of 30.
            var random = Place<RandomResourceBuilding>(Spot, x => x.resourcesPerTurn = new List<ResourceValue> { new ResourceValue(10, Gold), new ResourceValue(20, Gold) });
            // Both castles pay alike, so the mine's part is the human's lead over the computer.
            float Lead() => GoldOf(Human) - GoldOf(Computer);
            var lead = Lead();

            // Setting the same owner twice pays once: the lead grows by 100, not 200.
            mine.SetOwner(Human);
            mine.SetOwner(Human);
            Assert.Equal(lead + 100, Lead());
            // Two day ends add 100 each, so the lead reaches the start plus 300.
            PassDays(2);
            Assert.Equal(lead + 300, Lead());

            random.SetOwner(Human);
            // The random building's capture payment is whatever the lead gained beyond the mine's
            // 300.
            var paid = Lead() - lead - 300;
            Assert.Contains(paid, new[] { 10f, 20f });
            // With the day set to 7, one more day end adds the mine's 100 (300 becomes 400). The
            // random building pays 10 or 20 again, which need not match its capture payment.
            TurnManager.Instance.day = 7;
            PassDays(1);
            Assert.Contains(Lead() - lead - 400 - paid, new[] { 10f, 20f });
        }

        /// <summary>
        /// Once the human owns a building, a click on its map position opens the building view with
        /// its name as title, with no hero standing on it.
        /// </summary>
        [Fact]
        public void OwnedBuilding_TheOwnersClickFromAfarOpensIt()
        {
            var random = Place<RandomResourceBuilding>(Spot);
            random.SetOwner(Human);

            FlowScene.Click(random.transform.position);

            Assert.True(DefaultBuildingView.Instance.gameObject.activeSelf);
            Assert.Equal(nameof(RandomResourceBuilding), TestWorld.Text(DefaultBuildingView.Instance, "title"));
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// Experience is given once per hero, and clearOnWeekEnd lets the same hero take it again
        /// after a week end.
        /// </summary>
        [Fact]
        public void OneShotBuilding_GivesEachHeroExperienceOncePerWeek()
        {
            var shrine = Place<ExperienceBuilding>(Spot, x => { x.experienceToAdd = 50; x.clearOnWeekEnd = true; });

            // The hero in its reach clicks it once: one visit.
            HumanHero.transform.position = Spot + new Vector3(1, 0, 0);
            EngineLoop.RunFrame();
            FlowScene.Click(Spot);
            Assert.Equal(50f, HumanHero.hero.experience);
            Assert.True(DefaultBuildingView.Instance.gameObject.activeSelf);
            // The description's {experience} is replaced by the 50 given; the other placeholders
            // stay as written.
            Assert.Equal("Got 50{level}{mana}", Description());

            // A second visit in the same week gives nothing; the view switches to the building's
            // emptyDescription.
            Click(HumanHero, shrine);
            Assert.Equal(50f, HumanHero.hero.experience);
            Assert.Equal("Empty", Description());

            // Day 7 makes the next day end a week end, which clears the visit record: a third
            // visit raises experience from 50 to 100.
            TurnManager.Instance.day = 7;
            PassDays(1);
            Click(HumanHero, shrine);
            Assert.Equal(100f, HumanHero.hero.experience);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// The level building raises the hero from level 1 to 2. The mana well fills mana to 10;
        /// with mana set to 3 first, the description shows the 7 it added.
        /// </summary>
        [Fact]
        public void OneShotBuildings_RaiseALevelAndFillManaForHumansAndComputers()
        {
            var school = Place<LevelBuilding>(Spot);
            var well = Place<ManaRegenBuilding>(Spot + new Vector3(4, 0, 0));
            HumanHero.hero.statistics[StatisticsType.Mana].value = 3;

            Click(HumanHero, school);
            Assert.Equal(2, HumanHero.hero.level);
            Assert.Equal("Got {experience}2{mana}", Description());
            Click(HumanHero, well);
            Assert.Equal(10f, HumanHero.hero.statistics[StatisticsType.Mana].value);
            Assert.Equal("Got {experience}{level}7", Description());

            // A computer hero opens it through its coroutine entry; only the active unit may.
            ComputerHero.hero.statistics[StatisticsType.Mana].value = 1;
            ComputerHero.transform.position = well.transform.position;
            // Before ComputersTurn the computer hero is not the active unit, so the well does
            // nothing and mana stays at 1.
            RunToEnd(well.OpenBySi(ComputerHero));
            Assert.Equal(1f, ComputerHero.hero.statistics[StatisticsType.Mana].value);
            ComputersTurn();
            RunToEnd(well.OpenBySi(ComputerHero));
            Assert.Equal(10f, ComputerHero.hero.statistics[StatisticsType.Mana].value);
        }

        /// <summary>
        /// The building hands its visitor the buff prefab's modifier. With turnsDuration 1, the
        /// modifier is gone after one day end.
        /// </summary>
        [Fact]
        public void BuffBuilding_GivesTheVisitorAModifierForItsDays()
        {
            var lifeSteal = ScriptableObject.CreateInstance<LifeSteal>();
            var buff = new GameObject("BuffPrefab").AddComponent<UnitBuff>();
            buff.unitsModifier = lifeSteal;
            buff.turnsDuration = 1;
            var shrine = Place<UnitModifierBuilding>(Spot, x => x.unitBuffPrefab = buff);

            Click(HumanHero, shrine);
            Assert.Contains(lifeSteal, HumanHero.battleUnitModifiers);
            PassDays(1);
            Assert.DoesNotContain(lifeSteal, HumanHero.battleUnitModifiers);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// With one experience and one resource reward and a take count of 1 for each, the
        /// computer's entry takes both. Because disappearAfterRewardPicked is set, the building is
        /// then empty and lists no rewards.
        /// </summary>
        [Fact]
        public void RewardBuilding_ComputerTakesTheRewardsAndTheBuildingEmpties()
        {
            var rewards = new RewardsContainer
            {
                expRewards = new List<ExpReward> { new ExpReward { experience = 30 } },
                resourceRewards = new List<ResourceReward> { new ResourceReward { resourceValue = new ResourceValue(40, Gold) } },
                artifactRewards = new List<ArtifactReward>(),
                takeExpRewards = 1,
                takeResourceRewards = 1,
            };
            var chest = Place<RewardBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "rewardsContainer", rewards);
                TestWorld.Set(x, "disappearAfterRewardPicked", true);
            });
            // The computer's gold before the visit; the reward should add exactly 40 to it.
            var gold = GoldOf(Computer);
            ComputersTurn();
            ComputerHero.transform.position = chest.transform.position;

            RunToEnd(chest.OpenBySi(ComputerHero));

            Assert.Equal(30f, ComputerHero.hero.experience);
            Assert.Equal(gold + 40, GoldOf(Computer));
            Assert.True(chest.isEmpty);
            Assert.Empty(chest.GetRewards());
        }

        /// <summary>
        /// The computer buys as many creatures as its gold covers. With a cost of 10 and 35 gold it
        /// buys 3 of the 5 in stock: the footmen rise from 20 to 23, 5 gold is left and 2 stay in
        /// stock. After a week end the stock is back at 5, not 2 + 5.
        /// </summary>
        [Fact]
        public void MapDwelling_ComputerBuysWhatItCanAffordAndStockRefillsWeekly()
        {
            var footmen = ComputerHero.creatures[0];
            footmen.creatureData.cost = TestWorld.Price(Gold, 10);
            var dwelling = Place<CreatureBarracksWorldBuilding>(Spot, x =>
            {
                TestWorld.Set(x, "unitsPerWeek", 5);
                TestWorld.Set(x, "creatureData", footmen.creatureData);
            });
            SetGold(Computer, 35);
            ComputersTurn();
            ComputerHero.transform.position = dwelling.transform.position;

            RunToEnd(dwelling.OpenBySi(ComputerHero));

            Assert.Equal(23, footmen.count);
            Assert.Equal(5f, GoldOf(Computer));
            Assert.Equal(2, dwelling.Count());
            TurnManager.Instance.day = 7;
            PassDays(1);
            Assert.Equal(5, dwelling.Count());
        }

        [Fact]
        public void QuestGiver_OffersTheNextQuestAndAcceptingGivesItToThePlayerWhoseLogShowsItNextTurn()
        {
            // Fill wires the log's references; the task-view template inside it is filled
            // separately, since the log clones it for each task it shows.
            var log = TestWorld.Fill(new GameObject("QuestLog").AddComponent<QuestLogView>());
            TestWorld.Fill(TestWorld.Get<QuestLogTaskView>(log, "questLogTaskViewPrefab"));
            var view = View<AcceptQuestView>("titleText", "descriptionText");
            TestWorld.Set(view, "objectivesTransform", new GameObject("Objectives").transform);
            TestWorld.Set(view, "rewardsTransform", new GameObject("Rewards").transform);
            // The inactive bridge belongs to the task's dependent items with enableOnQuestBegin
            // set, so accepting the quest should switch it on.
            var bridge = new GameObject("Bridge");
            bridge.SetActive(false);
            var dependent = bridge.AddComponent<QuestDependentItem>();
            dependent.enableOnQuestBegin = true;
            var task = Task();
            task.questDependentItems.Add(dependent);
            var quest = new Quest { title = "Bridge", description = "Mend it", questTasks = new List<QuestTask> { task } };
            var later = new Quest { title = "Later", questTasks = new List<QuestTask>() };
            // Two offers. A click shows the first; accepting moves it to the human's quest
            // container and leaves only the second in the giver's list.
            var giver = Place<QuestGiver>(Spot, x => x.availableQuests = new List<Quest> { quest, later });

            Click(HumanHero, giver);
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("Bridge", TestWorld.Get<TextMeshProUGUI>(view, "titleText").text);
            view.Accept();

            Assert.False(view.gameObject.activeSelf);
            Assert.Contains(quest, Human.questContainer.quests);
            Assert.Equal(QuestStatus.New, quest.QuestStatus);
            Assert.Equal(QuestTaskStatus.Active, task.QuestTaskStatus);
            Assert.True(bridge.activeSelf);
            Assert.Equal(new[] { later }, giver.availableQuests);

            // The log, hidden while the player had no quest, shows it when the player's turn comes again.
            Assert.False(log.gameObject.activeSelf);
            // The log's refresh comes with the player's next turn, so it stays hidden right after
            // accepting and shows the quest's title after one day end.
            PassDays(1);
            Assert.True(log.gameObject.activeSelf);
            Assert.Equal("Bridge", TestWorld.Text(log, "titleText"));
        }

        /// <summary>
        /// After the first offer is accepted, a second click shows the next one. The check expects
        /// only its task title "Fetch" and reward "20", with nothing left over from "Hunt" and 10.
        /// </summary>
        [Fact]
        public void QuestGiver_TheDialogForTheNextQuestShowsOnlyThatQuestsTasksAndRewards()
        {
            var go = new GameObject("AcceptQuest");
            go.SetActive(false);
            // The whole dialog is filled, and its reward template is filled separately, because
            // the dialog clones that template for each reward it lists.
            var view = TestWorld.Fill(go.AddComponent<AcceptQuestView>());
            TestWorld.Fill(TestWorld.Get<RewardView>(view, "rewardPrefab"));
            Quest Offer(string title, float experience)
            {
                var quest = new Quest { questTasks = new List<QuestTask> { Task() } };
                quest.questTasks[0].title = title;
                quest.expRewards.Add(new ExpReward { experience = experience });
                return quest;
            }
            var giver = Place<QuestGiver>(Spot, x => x.availableQuests = new List<Quest> { Offer("Hunt", 10), Offer("Fetch", 20) });

            Click(HumanHero, giver);
            view.Accept();
            Click(HumanHero, giver);
            // One frame passes before the children are inspected.
            EngineLoop.RunFrame();

            Assert.Equal(new[] { "Fetch" }, TestWorld.Get<Transform>(view, "objectivesTransform").GetComponentsInChildren<TextMeshProUGUI>().Select(x => x.text));
            Assert.Equal(new[] { "20" }, TestWorld.Get<Transform>(view, "rewardsTransform").GetComponentsInChildren<RewardView>().Select(x => TestWorld.Text(x, "rewardCount")));
        }

        /// <summary>
        /// With returnToQuestGiver set, completing the only task leaves the quest waiting. The
        /// reward of 500 gold is paid only when a hero clicks the giver named as the quest's owner.
        /// </summary>
        [Fact]
        public void Quest_CapturingTheTargetAndReturningToTheGiverPaysTheReward()
        {
            var mine = Mine;
            var objective = new GameObject("Objective").AddComponent<CaptureBuildingObjective>();
            objective.target = mine.gameObject;
            var task = Task(objective);
            var quest = new Quest { returnToQuestGiver = true, questTasks = new List<QuestTask> { task } };
            quest.resourceRewards.Add(new ResourceReward { resourceValue = new ResourceValue(500, Gold) });
            var giver = Place<QuestGiver>(Spot, x => x.availableQuests = new List<Quest>());
            quest.owner = giver;
            // The quest is added to the player directly, skipping the dialog; the giver offers
            // nothing.
            Human.questContainer.Add(quest);

            // Capturing the target completes the capture objective's task at once, with no frame
            // run.
            mine.SetOwner(Human);
            Assert.Equal(QuestTaskStatus.Completed, task.QuestTaskStatus);
            Assert.Equal(QuestStatus.ReturnToQuestGiver, quest.QuestStatus);
            var gold = GoldOf(Human);

            Click(HumanHero, giver);
            Assert.Equal(QuestStatus.Completed, quest.QuestStatus);
            Assert.Equal(gold + 500, GoldOf(Human));
        }

        /// <summary>
        /// A quest with maxDuration 1 is still New after one day end and Failed after the second. A
        /// collect objective fails the quest when another player's hero takes its item.
        /// </summary>
        [Fact]
        public void Quest_FailsWhenTimeRunsOutOrAnotherPlayerTakesTheItem()
        {
            var timed = new Quest { maxDuration = 1, questTasks = new List<QuestTask> { Task() } };
            Human.questContainer.Add(timed);
            PassDays(1);
            Assert.Equal(QuestStatus.New, timed.QuestStatus);
            PassDays(1);
            Assert.Equal(QuestStatus.Failed, timed.QuestStatus);

            var pile = Object.FindObjectOfType<Resource>();
            var objective = new GameObject("Objective").AddComponent<CollectItemObjective>();
            objective.target = pile.gameObject;
            // One frame for the new objective's start-up before a quest holds it.
            EngineLoop.RunFrame();
            var collect = new Quest { questTasks = new List<QuestTask> { Task(objective) } };
            Human.questContainer.Add(collect);
            ComputerHero.transform.position = pile.transform.position;
            // PickUp returns true for a hero standing on the pile; here it is the computer's hero,
            // so the human's quest fails.
            Assert.True(pile.PickUp(ComputerHero));
            Assert.Equal(QuestStatus.Failed, collect.QuestStatus);
        }

        /// <summary>
        /// While the quest sits unaccepted with its giver, its objectives block nothing. The guard
        /// dies, the mine is taken and the pile is picked up as usual, paying 100 for the mine and
        /// 250 for the pile.
        /// </summary>
        [Fact]
        public void Quest_ObjectivesOfAnUnacceptedQuestLetTheirTargetsBeTakenAndAKillAfterAcceptingCompletes()
        {
            var mine = Mine;
            var guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            var pile = Object.FindObjectsOfType<Resource>().First(x => x.resourceValue.resourceData == Gold);
            T Objective<T>(Component target) where T : QuestTaskObjective
            {
                var objective = new GameObject("Objective").AddComponent<T>();
                objective.target = target.gameObject;
                return objective;
            }
            var garrison = mine.DefendingUnit;
            // The task for killing the mine's garrison is kept aside, because it is the only one
            // still open once the quest is accepted.
            var hunt = Task(Objective<KillUnitTaskObjective>(garrison));
            var quest = new Quest { questTasks = new List<QuestTask> { Task(Objective<KillUnitTaskObjective>(guard)), Task(Objective<CaptureBuildingObjective>(mine)), Task(Objective<CollectItemObjective>(pile)), hunt } };
            Place<QuestGiver>(Spot, x => x.availableQuests = new List<Quest> { quest });
            float gold = GoldOf(Human);

            guard.Die();
            mine.SetOwner(Human);
            Click(HumanHero, pile);
            Assert.Same(Human, mine.owner);
            Assert.Equal(gold + 100 + 250, GoldOf(Human));

            // Only after the quest reaches the player does a kill count: killing the garrison
            // completes the hunt task.
            Human.questContainer.Add(quest);
            garrison.Die();
            Assert.Equal(QuestTaskStatus.Completed, hunt.QuestTaskStatus);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// Entering the event's trigger grows the named creature by the given range and shows the
        /// event's message in the popup. The event object is then destroyed, so it cannot fire
        /// again.
        /// </summary>
        [Fact]
        public void GameEvent_AHeroWalkingInGrowsItsCreaturesOnceAndTheEventGoes()
        {
            var popup = View<EventPopoutMsgView>("text");
            var footmen = HumanHero.creatures[0];
            var go = new GameObject("Event");
            go.SetActive(false);
            go.transform.position = Spot;
            // A trigger collider at the spot, which the hero's move into it sets off.
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var growth = go.AddComponent<GrowBattleUnitsInUnits>();
            TestWorld.Set(growth, "creatureId", footmen.creatureData.id);
            TestWorld.Set(growth, "increaseValue", new MinMaxValueI { min = 2, max = 3 });
            growth.message = "Reinforcements";
            go.SetActive(true);
            EngineLoop.RunFrame();

            HumanHero.transform.position = Spot;
            // Two frames, so the physics step can report the hero inside the trigger.
            EngineLoop.RunFrames(2);

            Assert.Equal(22, footmen.count);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("Reinforcements", TestWorld.Get<TextMeshProUGUI>(popup, "text").text);
            // Unity's == on a destroyed object is true against null, which is how these tests
            // detect destruction.
            Assert.True(growth == null);
        }

        /// <summary>
        /// Each day end fires one event from the collection's list, and a registered event fires
        /// itself once. Every gift pays 7 gold and is destroyed after firing.
        /// </summary>
        [Fact]
        public void GameEvents_CalendarFiresOnePendingEventPerDayAndRegisteredOnesThemselvesOnce()
        {
            // A popup view must exist for the events' messages, though this test never reads it.
            View<EventPopoutMsgView>("text");
            ResourceGameEvent Gift(bool registered)
            {
                var go = new GameObject("Gift");
                go.SetActive(false);
                var gift = go.AddComponent<ResourceGameEvent>();
                gift.calendarEventType = CalendarEventType.DayEnd;
                gift.registerToTurnManager = registered;
                TestWorld.Set(gift, "resourceInventory", new ResourceInventory { resourceValues = { new ResourceValue(7, Gold) } });
                go.SetActive(true);
                return gift;
            }

            var pending = new[] { Gift(false), Gift(false) };
            var own = Gift(true);
            var collection = new GameObject("Events").AddComponent<WorldGameEventCollection>();
            // The two unregistered gifts go to the collection; the registered one is kept out of
            // it and relies on registerToTurnManager.
            TestWorld.Set(collection, "gameEvents", pending.Cast<Game.GameEvents.GameEvent>().ToList());
            EngineLoop.RunFrame();

            // After the first day end the registered gift and exactly one pending gift are gone.
            PassDays(1);
            EngineLoop.RunFrame();
            Assert.True(own == null);
            Assert.Single(pending, x => x == null);
            float gold = GoldOf(Human);
            PassDays(1);
            EngineLoop.RunFrame();
            Assert.All(pending, x => Assert.True(x == null));
            // The town hall's 500 and the last pending gift; the used-up registered one pays no more.
            Assert.Equal(gold + 500 + 7, GoldOf(Human));
        }

        /// <summary>
        /// Each action activates its targets only when all of its conditions are met. It waits
        /// while some listed unit is alive or some listed building is unopened.
        /// </summary>
        [Fact]
        public void ScriptedActions_ActivateTargetsWhenEveryListedUnitDiesOrBuildingOpensOrTheItemIsTaken()
        {
            var school = Place<LevelBuilding>(Spot);
            var well = Place<ManaRegenBuilding>(Spot + new Vector3(4, 0, 0));
            var road = new GameObject("Road");
            road.SetActive(false);
            var opened = new GameObject("Open").AddComponent<OpenBuildingAction>();
            TestWorld.Set(opened, "activateOnCompletes", new List<GameObject> { road });
            TestWorld.Set(opened, "buildings", new List<Game.World.Buildings.Building> { school, well });
            var guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            var garrison = Mine.DefendingUnit;
            var gate = new GameObject("Gate");
            gate.SetActive(false);
            var bridge = new GameObject("Bridge");
            bridge.SetActive(false);
            var go = new GameObject("Actions");
            go.SetActive(false);
            var killed = go.AddComponent<OnUnitKilledAction>();
            TestWorld.Set(killed, "activateOnCompletes", new List<GameObject> { gate });
            TestWorld.Set(killed, "unitsToKill", new List<Unit> { guard, garrison });
            var picked = new GameObject("PickUp").AddComponent<PickUpAction>();
            var pile = Object.FindObjectOfType<Resource>();
            TestWorld.Set(picked, "activateOnCompletes", new List<GameObject> { bridge });
            TestWorld.Set(picked, "pickUpItem", pile);
            // Only this object starts inactive; the open and pick-up actions are on separate
            // objects that were active from the start.
            go.SetActive(true);
            EngineLoop.RunFrame();

            // With one of the two listed units dead, the gate stays off and the kill action still
            // exists.
            guard.Die();
            EngineLoop.RunFrame();
            Assert.False(gate.activeSelf);
            Assert.True(killed != null);
            // The second death switches the gate on at once, with no frame run.
            garrison.Die();
            Assert.True(gate.activeSelf);

            // Opening one of the two listed buildings is not enough; the road switches on only
            // after the well is opened too.
            Click(HumanHero, school);
            EngineLoop.RunFrame();
            Assert.False(road.activeSelf);
            Assert.True(opened != null);
            Click(HumanHero, well);
            Assert.True(road.activeSelf);

            // Taking the item switches the bridge on at once; the pick-up action is destroyed by
            // the next frame.
            Click(HumanHero, pile);
            Assert.True(bridge.activeSelf);
            EngineLoop.RunFrame();
            Assert.True(picked == null);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// The action walks the unit through each waypoint in order, then destroys itself and every
        /// waypoint. The hero ends up within one unit of the last point.
        /// </summary>
        [Fact]
        public void ScriptedWalk_TheUnitWalksEveryWayPointThenTheActionAndItsWayPointsGo()
        {
            var points = new[] { new Vector3(-5, -5, 0), new Vector3(-3, -5, 0), new Vector3(-3, -3, 0) }.Select(x =>
            {
                var point = new GameObject("WayPoint");
                point.transform.position = x;
                return point.AddComponent<WayPoint>();
            }).ToList();
            var last = points[2].transform.position;
            var go = new GameObject("Walk");
            go.SetActive(false);
            var walk = go.AddComponent<MoveToWayPointAction>();
            TestWorld.Set(walk, "unit", HumanHero);
            TestWorld.Set(walk, "wayPoints", points);
            go.SetActive(true);

            // Runs up to 1000 frames until the action is destroyed; the walk covers three legs of
            // two cells each.
            Assert.True(RunUntil(() => walk == null, 1000));
            Assert.All(points, x => Assert.True(x == null));
            Assert.True(Vector2.Distance(last, HumanHero.transform.position) < 1);
            Assert.Equal("", Errors);
        }

        /// <summary>
        /// The human hero's data with a gold collector (+100% on pickups, the given chance per
        /// level) learnt at its top level 1, as an asset would hold it.
        /// </summary>
        private void LearnGoldCollector(List<float> chancePercentage)
        {
            // Level and maxLevel are both 1, so the skill is at its top level. A
            // pickUpExtraPercentage of 1 means +100%.
            var collector = ScriptableObject.CreateInstance<ResourceCollectorUnitSkill>();
            collector.level = collector.maxLevel = 1;
            collector.resourceTypes = new List<ResourceType> { ResourceType.Gold };
            collector.pickUpExtraPercentage = new List<float> { 1f };
            collector.chancePercentage = chancePercentage;
            var tree = new UnitSkillTree();
            tree.unitSkillBranches.Add(new UnitSkillBranch { unitSkills = new List<UnitSkill> { collector } });
            HumanHero.unitData.skillTree = new UnitSkillContainer { unitSkillTrees = new List<UnitSkillTree> { tree } };
            // Init reads the unit data again, so the hero takes up the new skill tree.
            HumanHero.Init(HumanHero.unitData);
        }

        /// <summary>
        /// With an empty chance list the collector doubles its own hero's gold pickup (250 becomes
        /// 500). The computer's hero, without the skill, still gets the pile's plain 250.
        /// </summary>
        [Fact]
        public void PickupSkill_RaisesOnlyItsOwnHerosPickups()
        {
            LearnGoldCollector(new List<float>());
            var piles = Object.FindObjectsOfType<Resource>().Where(x => x.resourceValue.resourceData == Gold).ToArray();
            float human = GoldOf(Human), computer = GoldOf(Computer);

            ComputerHero.transform.position = piles[0].transform.position;
            Assert.True(piles[0].PickUp(ComputerHero));
            Click(HumanHero, piles[1]);

            Assert.Equal(computer + 250, GoldOf(Computer));
            Assert.Equal(human + 500, GoldOf(Human));
        }

        /// <summary>
        /// A chance list holding 0 at the skill's top level gives no bonus: the pickup pays its
        /// plain 250.
        /// </summary>
        [Fact]
        public void PickupSkill_AtItsTopLevelWithNoChanceGivesNoBonus()
        {
            LearnGoldCollector(new List<float> { 0f });
            float gold = GoldOf(Human);

            Click(HumanHero, Object.FindObjectsOfType<Resource>().First(x => x.resourceValue.resourceData == Gold));

            Assert.Equal(gold + 250, GoldOf(Human));
        }

        /// <summary>
        /// The scene's spawner has placed one neutral guard at (0, 4) with 8 to 10 creatures and is
        /// gone. A new spawner does the same: its unit holds the range's 2 creatures, the pile
        /// records it as its guard, and the spawner is destroyed after one frame.
        /// </summary>
        [Fact]
        public void GuardSpawner_PlacesANeutralArmyThatGuardsItsObjects()
        {
            var guard = GameManager.Instance.neutralPlayer.GetUnits().Single();
            Assert.Equal(new Vector2(0, 4), (Vector2)guard.transform.position);
            Assert.InRange(guard.creatures[0].count, 8, 10);
            Assert.Null(GameObject.Find("GuardSpawner"));

            var pile = Object.FindObjectOfType<Resource>().BaseWorldObject;
            var spawner = new GameObject("Spawner");
            spawner.SetActive(false);
            spawner.transform.position = new Vector3(-6, 2, 0);
            // Only the one listed unit data and one creature slot are given, so the spawned unit's
            // first creature stack is the wolf.
            var spanner = spawner.AddComponent<UnitSpanner>();
            spanner.unitPrefab = GameData.Instance.buildingBaseUnitPrefab;
            spanner.unitData = new List<UnitData> { GameData.Instance.buildingBaseUnitData };
            var wolf = GameData.Instance.buildingBaseUnitData.creatures[0].creatureData;
            spanner.unitCreatureSlots = new[] { new UnitCreatureSlot { unitCreatureSpawns = new List<UnitCreatureSpawn> { new UnitCreatureSpawn { creatureData = wolf, range = new MinMaxValueI { min = 2, max = 3 } } } } };
            spanner.objectsToGuard = new List<Game.World.BaseWorldObject> { pile };
            spawner.SetActive(true);
            EngineLoop.RunFrame();

            var second = GameManager.Instance.neutralPlayer.GetUnits().Last();
            Assert.NotSame(guard, second);
            Assert.Same(second, pile.guardedBy);
            Assert.Equal(2, second.creatures[0].count);
            Assert.True(spanner == null);
        }

        /// <summary>
        /// Holding D pans the camera right until its bound stops it, and Focus moves it onto a
        /// target.
        /// </summary>
        [Fact]
        public void WorldCamera_PansWithKeysInsideItsBoundsAndFocusesATarget()
        {
            var go = WorldManager.Instance.WorldCamera.gameObject;
            var movement = go.GetComponent<CameraMovement>();
            // The mouse sits at the centre of a 1920x1080 screen for all the frames below.
            Input.mousePosition = new Vector3(960, 540, 0);
            EngineLoop.RunFrame();

            var x0 = go.transform.position.x;
            Input.SetKey(KeyCode.D, true);
            EngineLoop.RunFrames(10);
            // Ten frames move the camera 2 units, 0.2 per frame.
            Assert.Equal(x0 + 2f, go.transform.position.x, 3);
            EngineLoop.RunFrames(200);
            Input.SetKey(KeyCode.D, false);
            // After 200 more frames the camera stops at x = 20 − 5·1920/1080 ≈ 11.11: a right
            // bound of 20 less a half-width of 5 times the 1920/1080 aspect.
            Assert.Equal(20f - 5f * 1920 / 1080, go.transform.position.x, 3);

            // Focus returns true and moves the camera straight onto the hero, at z = -10, in the
            // same call.
            Assert.True(movement.Focus(HumanHero.transform));
            Assert.Equal(new Vector3(-5, -7, -10), go.transform.position);
        }
    }
}
