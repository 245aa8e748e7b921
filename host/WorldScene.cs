using System;
using System.Collections.Generic;
using System.Reflection;
using CreativeSpore.SuperTilemapEditor;
using FoW;
using Game;
using Game.Actions;
using Game.Battle;
using Game.Battle.BattleUnits.Calculations;
using Game.Battle.Simulator;
using Game.Battle.UI;
using Game.Biomes;
using Game.HexGrids;
using Game.Tips;
using Game.World;
using Game.World.Cameras;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Interactables;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.PathFinders;
using Game.World.Spawners;
using GameSelection;
using Music;
using Pathfinding;
using Game.Battle.BattleUnits.Data;
using Game.World.Modifiers.Player;
using Game.World.Players.Units.Inventories.Artifacts;
using Spells;
using Testowe.Spele;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.Battle.Queue;
using UI.TauntMessages;
using UI.World.Items.Artifacts;
using UI.World.QuickBattle;
using UnityEditor.Events;
using Utils;
using SaveSystem;
using SaveSystem.SaveItems;
using SaveSystem.SaveItems.Buildings;
using SI;
using SI.SIScriptedActions;
using Steamworks.NET;
using TauntMessages;
using TMPro;
using UI.Save;
using UI.WinLoseViews;
using UI.World.BuildingsViews;
using UI.World.BuildingsViews.CastleViews;
using UI.World.BuildingsViews.CreatureBarracksWorldBuildingViews;
using UI.World.BuildingsViews.RewardsBuildingViews;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Builds the World scene in code, as the Unity scene file would hold it: the objects the
    /// managers look up by name, the managers, the UI they call, a 20 x 20 map with two computer
    /// players (a hero and a castle each), a neutral guard, a mine, gold, wood and stone piles and the
    /// waypoints the computer heroes roam. Map objects are clones of templates ("prefabs", kept
    /// out of the scene with DontDestroyOnLoad) that the save registry spawns from on loading.
    /// Every object is made inactive, filled in, then activated in dependency order.
    /// </summary>
    public static class WorldScene
    {
        public const string Name = "World";
        private const int MapSize = 20;

        private static readonly Dictionary<StatisticsType, StatisticsData> _stats = new Dictionary<StatisticsType, StatisticsData>();
        private static ResourceData _gold;
        private static GameObject _prefabs;

        public static void Build()
        {
            _stats.Clear();
            _gold = ResourceKind(ResourceType.Gold, 1);
            ResourceData wood = ResourceKind(ResourceType.Wood, 2);
            ResourceData stone = ResourceKind(ResourceType.Stone, 3);

            // Templates ("prefabs"): never active, outside the scene; a new build replaces them.
            if (_prefabs != null)
            {
                Object.Destroy(_prefabs);
            }

            _prefabs = Make("Prefabs", null, new Vector3(-1000, -1000, 0));
            Object.DontDestroyOnLoad(_prefabs);
            Transform prefabs = _prefabs.transform;
            Unit unitPrefab = UnitTemplate(prefabs);
            GameObject heroObject = Make("HeroPrefab", prefabs, Vector3.zero, true);
            Hero heroPrefab = heroObject.AddComponent<Hero>();
            heroObject.AddComponent<SpellCaster>();
            GameObject creatureObject = Make("CreaturePrefab", prefabs, Vector3.zero, true);
            Creature creaturePrefab = creatureObject.AddComponent<Creature>();
            // The battle units' body (an arrow's trigger finds its target by it) within its own hex, on the layer clicks ignore.
            foreach (GameObject battleUnit in new[] { heroObject, creatureObject })
            {
                battleUnit.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                battleUnit.layer = 2;
            }

            // The battle units' controller: the attack trigger plays the attack clip.
            heroObject.GetComponent<Animator>().runtimeAnimatorController = creatureObject.GetComponent<Animator>().runtimeAnimatorController =
                new RuntimeAnimatorController { triggers = { ["Attack"] = "AttackEast" } };
            EntitySpeed battleSpeed = creatureObject.AddComponent<EntitySpeed>();
            battleSpeed.eventName = "battleSpeed";
            UnityEventTools.AddPersistentListener(battleSpeed.entitySpeedEvent, creaturePrefab.SetSpeed);
            // The taunt bubble the battle units' prefabs show over a speaker's head.
            TauntMessagePopout popout = Make("TauntPopout", prefabs, Vector3.zero, true).AddComponent<TauntMessagePopout>();
            Set(popout, "textMeshPro", popout.gameObject.AddComponent<TextMeshPro>());
            Set(popout, "disappearsAfter", 1f);
            Set(popout, "offset", Vector3.up);
            Set(popout, "tauntMessagePopoutPrefab", popout);
            heroPrefab.tauntMessagePopoutPrefab = creaturePrefab.tauntMessagePopoutPrefab = popout;

            CreatureData footman = MakeCreatureData("Footman", 1, creaturePrefab, CreatureTier.Tier1, 12, 4, 3);
            CreatureData wolf = MakeCreatureData("Wolf", 2, creaturePrefab, CreatureTier.Tier1, 6, 2, 5);
            HeroData anna = MakeHeroData("Anna", 1, heroPrefab);
            HeroData boris = MakeHeroData("Boris", 2, heroPrefab);
            UnitData heroA = MakeUnitData("Hero A", 1, anna, unitPrefab, new CreatureCount { creatureData = footman, count = 20 });
            UnitData heroB = MakeUnitData("Hero B", 2, boris, unitPrefab, new CreatureCount { creatureData = footman, count = 20 });
            // A guard prefab: the unit template whose node blocker guards the cells around it.
            Unit guardPrefab = Object.Instantiate(unitPrefab, prefabs);
            guardPrefab.name = "GuardPrefab";
            guardPrefab.GetComponent<Game.Pathfinding.SingleNodeBlocker>().guard = true;
            UnitData guard = MakeUnitData("Guard", 3, null, guardPrefab);
            UnitData garrison = MakeUnitData("Garrison", 4, null, unitPrefab, new CreatureCount { creatureData = wolf, count = 3 });
            LevelData level = Data<LevelData>("Skirmish", x => { x.title = "Skirmish"; x.sceneName = Name; x.id = 1; });
            Castle krakow = CastleTemplate(prefabs, "Krakow", 1);
            Castle boston = CastleTemplate(prefabs, "Boston", 2);
            ResourceBuilding minePrefab = MineTemplate(prefabs);
            Resource goldPrefab = GoldPileTemplate(prefabs);
            Resource woodPrefab = PileTemplate(goldPrefab, wood, 10);
            Resource stonePrefab = PileTemplate(goldPrefab, stone, 10);

            // Map: ground tiles on every cell, the graph built from them by the game's PathFinder.
            GameObject map = Make("Map", null, Vector3.zero);
            TilemapGroup tilemapGroup = map.AddComponent<TilemapGroup>();
            STETilemap ground = Make("Ground", map.transform, new Vector3(-MapSize / 2, -MapSize / 2, 0), true).AddComponent<STETilemap>();
            for (int x = 0; x < MapSize; x++)
            {
                for (int y = 0; y < MapSize; y++)
                {
                    ground.SetTile(x, y, new Tile());
                }
            }

            GameObject pathFinderObject = Make("PathFinder", null, Vector3.zero);
            PathFinder pathFinder = pathFinderObject.AddComponent<PathFinder>();
            Graph graph = pathFinderObject.AddComponent<Graph>();
            graph.gridSize = new Vector2Int(MapSize, MapSize);
            pathFinder.graphs = new List<Graph> { graph };
            pathFinder.tilemapGroup = tilemapGroup;
            pathFinderObject.AddComponent<TurnBasedPathFinder>();
            pathFinder.Create();
            map.SetActive(true);
            pathFinderObject.SetActive(true);

            // Cameras and canvases the managers find by name.
            Camera worldCamera = Make("WorldCamera", null, new Vector3(0, 0, -10)).AddComponent<Camera>();
            // The camera shows the fog of the first seat's team.
            worldCamera.gameObject.AddComponent<FogOfWarLegacy>().team = 1;
            worldCamera.gameObject.AddComponent<CameraMovement>();
            GameObject cameraCollider = Make("CameraCollider", null, Vector3.zero);
            cameraCollider.layer = 2;
            cameraCollider.AddComponent<BoxCollider2D>().size = new Vector2(2 * MapSize, 1.5f * MapSize);
            GameObject eventSystem = Make("EventSystem", null, Vector3.zero);
            eventSystem.AddComponent<EventSystem>();
            GameObject miniMapCamera = Make("MiniMapCamera", null, Vector3.zero);
            miniMapCamera.AddComponent<Camera>();
            GameObject mapCanvas = Make("MapCanvas", null, Vector3.zero);
            mapCanvas.AddComponent<Canvas>();
            GameObject castleCamera = Make("CastleCamera", null, Vector3.zero);
            castleCamera.AddComponent<Camera>();
            castleCamera.AddComponent<AudioSource>();
            GameObject defaultCamera = Make("DefaultCamera", null, Vector3.zero);
            defaultCamera.AddComponent<Camera>();
            GameObject battleCamera = Make("BattleCamera", null, new Vector3(108, 4, -10));
            battleCamera.AddComponent<Camera>();

            // Scene-wide singletons.
            GameObject services = Make("Services", null, Vector3.zero);
            services.AddComponent<GameAudioMixer>();
            SaveManager saveManager = services.AddComponent<SaveManager>();
            GameObjectManager registry = services.AddComponent<GameObjectManager>();
            registry.levelData.Add(level);
            registry.unitData.AddRange(new[] { heroA, heroB, guard, garrison });
            registry.heroData.AddRange(new[] { anna, boris });
            registry.creatureData.AddRange(new[] { footman, wolf });
            registry.resourceData.Add(_gold);
            registry.resourcePrefabs.Add(goldPrefab);
            registry.resourceData.AddRange(new[] { wood, stone });
            registry.resourcePrefabs.AddRange(new[] { woodPrefab, stonePrefab });
            registry.castleData.AddRange(new[] { krakow.CastleData, boston.CastleData });
            registry.castles.AddRange(new[] { krakow, boston });
            registry.resourceBuildings.Add(minePrefab);
            services.AddComponent<TipsManager>();
            services.AddComponent<SteamAchievementsManager>();
            GameData gameData = services.AddComponent<GameData>();
            gameData.buildingBaseUnitPrefab = unitPrefab;
            gameData.buildingBaseUnitData = garrison;
            gameData.resourcesGameInfo = Data<ResourcesGameInfo>("Resources", x => x.resources.AddRange(new[] { _gold, wood, stone }));
            SiSharedData siSharedData = services.AddComponent<SiSharedData>();

            // UI the managers call without checks; views stay inactive (only humans open them).
            GameObject ui = Make("UI", null, Vector3.zero);
            BuildingsViewsManager buildingsViews = Make("BuildingsViews", ui.transform, Vector3.zero, true).AddComponent<BuildingsViewsManager>();
            Set(buildingsViews, "castleView", Make("CastleView", buildingsViews.transform, Vector3.zero).AddComponent<CastleView>());
            DefaultBuildingView defaultView = Make("DefaultBuildingView", buildingsViews.transform, Vector3.zero).AddComponent<DefaultBuildingView>();
            Set(defaultView, "title", Child<TextMeshProUGUI>(defaultView, "Title"));
            Set(defaultView, "description", Child<TextMeshProUGUI>(defaultView, "Description"));
            Set(buildingsViews, "defaultBuildingView", defaultView);
            Set(buildingsViews, "creatureBarracksWorldBuildingView", Make("CreatureBarracksView", buildingsViews.transform, Vector3.zero).AddComponent<CreatureBarracksWorldBuildingView>());
            Set(buildingsViews, "rewardsBuildingView", Make("RewardsView", buildingsViews.transform, Vector3.zero).AddComponent<RewardsBuildingView>());
            GameObject battleUi = Make("BattleUI", ui.transform, Vector3.zero, true);
            battleUi.AddComponent<BattleUI>();
            BuildBattleViews(ui.transform, battleUi.transform);
            GameObject loadScreen = Make("LoadScreen", battleUi.transform, Vector3.zero, true);
            loadScreen.AddComponent<Image>();
            loadScreen.AddComponent<LoadScreen>();
            WinView winView = Make("WinView", ui.transform, Vector3.zero).AddComponent<WinView>();
            Set(winView, "playerImage", winView.gameObject.AddComponent<Image>());
            Set(winView, "playerName", winView.gameObject.AddComponent<TextMeshProUGUI>());
            LostView lostView = Make("LostView", ui.transform, Vector3.zero).AddComponent<LostView>();
            Set(lostView, "playerImage", lostView.gameObject.AddComponent<Image>());
            Set(lostView, "playerName", lostView.gameObject.AddComponent<TextMeshProUGUI>());
            lostView.playerLost = Make("PlayerLost", lostView.transform, Vector3.zero);
            lostView.gameLost = Make("GameLost", lostView.transform, Vector3.zero);
            // The save screen: GameManager.Start shows its loading marker when a save is loaded.
            Make("SaveMenu", ui.transform, Vector3.zero).AddComponent<SaveMenuView>();

            // Managers.
            GameObject managers = Make("Managers", null, Vector3.zero);
            Make("TurnManager", managers.transform, Vector3.zero, true).AddComponent<TurnManager>();
            WorldManager worldManager = Make("WorldManager", managers.transform, Vector3.zero, true).AddComponent<WorldManager>();
            Set(worldManager, "tilemapGroup", tilemapGroup);
            Make("CastleManager", managers.transform, Vector3.zero, true).AddComponent<CastleManager>();
            GameObject defaultManager = Make("DefaultManager", managers.transform, Vector3.zero, true);
            defaultManager.AddComponent<InstanceAudioMixer>();
            defaultManager.AddComponent<DefaultManager>();
            GameObject battle = Make("BattleManager", managers.transform, Vector3.zero, true);
            battle.AddComponent<InstanceAudioMixer>();
            BattleManager battleManager = battle.AddComponent<BattleManager>();
            battle.AddComponent<BattleSimulation>();
            battle.AddComponent<BattleUnitSi>();
            battle.AddComponent<BiomeManager>();
            battleManager.battlefield = BuildBattlefield(managers.transform);
            GameManager gameManager = Make("GameManager", managers.transform, Vector3.zero).AddComponent<GameManager>();
            gameManager.levelData = level;

            // Players: two computer players and the neutral one.
            GameObject playersRoot = Make("Players", null, Vector3.zero);
            Player neutral = Make("NeutralPlayer", playersRoot.transform, Vector3.zero, true).AddComponent<Player>();
            neutral.playerData.name = "Neutral";
            neutral.playerData.fraction = Fraction.Neutral;
            neutral.playerData.isAi = true;
            PlayerModifiersContainer neutralModifiers = Make("Modifiers", neutral.transform, Vector3.zero, true).AddComponent<PlayerModifiersContainer>();
            // Neutral armies' monthly growth, for the whole game; a chosen difficulty sets its values.
            Make("UnitGrowth", neutralModifiers.transform, Vector3.zero, true).AddComponent<UnitGrowthPlayerModifier>().duration = int.MaxValue;
            Player playerA = MakePlayer("Poland", Fraction.Poland, 1, 0, Color.red, playersRoot.transform);
            Player playerB = MakePlayer("USA", Fraction.USA, 2, 1, Color.blue, playersRoot.transform);
            gameManager.neutralPlayer = neutral;
            gameManager.players = new List<Player> { playerA, playerB };
            Unit unitA = PlaceHero(playerA, unitPrefab, new Vector3(-5, -7, 0));
            Unit unitB = PlaceHero(playerB, unitPrefab, new Vector3(5, 7, 0));
            // The scene file holds each hero's army, there before any Awake (a menu's choice replaces it then).
            unitA.Init(heroA);
            unitB.Init(heroB);

            // Map objects: the players' castles, a neutral mine, gold, wood and stone piles, a guard spawned by the game's spawner.
            GameObject world = Make("WorldObjects", null, Vector3.zero);
            saveManager.buildingsTransform = saveManager.resourceParentTransform = saveManager.artifactParentTransform = world.transform;
            Place(krakow, world.transform, new Vector3(-7, -7, 0), playerA);
            Place(boston, world.transform, new Vector3(7, 7, 0), playerB);
            Place(minePrefab, world.transform, new Vector3(0, -6, 0));
            Place(goldPrefab, world.transform, new Vector3(-3, 0, 0));
            Place(goldPrefab, world.transform, new Vector3(3, 0, 0));
            Place(woodPrefab, world.transform, new Vector3(-3, 3, 0));
            Place(stonePrefab, world.transform, new Vector3(3, -3, 0));
            // 8 to 10 wolves: a computer hero's power rule takes them on, and they cost it footmen.
            UnitSpanner spawner = Make("GuardSpawner", world.transform, new Vector3(0, 4, 0), true).AddComponent<UnitSpanner>();
            spawner.unitPrefab = guardPrefab;
            spawner.unitData = new List<UnitData> { guard };
            spawner.unitCreatureSlots = new[]
            {
                new UnitCreatureSlot
                {
                    unitCreatureSpawns = new List<UnitCreatureSpawn>
                    {
                        new UnitCreatureSpawn { creatureData = wolf, range = new MinMaxValueI(8, 11) }
                    }
                }
            };

            // Waypoints the computer heroes roam between, none in the cells the guard guards.
            WayPointContainer wayPoints = Make("WayPoints", world.transform, Vector3.zero, true).AddComponent<WayPointContainer>();
            foreach (Vector3 position in new[] { new Vector3(-3, 1, 0), new Vector3(3, 1, 0), new Vector3(0, -5, 0), new Vector3(0, 2, 0), new Vector3(-6, 5, 0), new Vector3(6, -5, 0) })
            {
                WayPoint wayPoint = Make("WayPoint", wayPoints.transform, position, true).AddComponent<WayPoint>();
                wayPoint.searchRange = 3;
                wayPoint.ignoreFilter = true;
                // Ignore Raycast, as the camera collider: a map click goes through its trigger circle.
                wayPoint.gameObject.layer = 2;
            }

            siSharedData.wayPointContainers = new List<WayPointContainer> { wayPoints };
            // Computer heroes fetch their castle's creatures from turns 3 and 8.
            siSharedData.siGetUnitsFromCastles = new List<SiGetUnitsFromCastle> { new SiGetUnitsFromCastle { turn = 3 }, new SiGetUnitsFromCastle { turn = 8 } };
            // A computer hero attacks an army only with 0.7 or more of their summed power: the guard, not the other hero.
            siSharedData.unitAttackChance = new List<UnitAttackChance> { new UnitAttackChance(new MinMaxValue(-1, 0.7f), 0), new UnitAttackChance(new MinMaxValue(0.7f, 20), 1) };

            // Activation, in the order Awake/OnEnable read each other: cameras, services and UI, then
            // managers, then players, GameManager (it reads the players' parts) and map objects.
            foreach (GameObject go in new[] { cameraCollider, eventSystem, worldCamera.gameObject, miniMapCamera, mapCanvas, castleCamera, defaultCamera, battleCamera, services, ui, managers, playersRoot, gameManager.gameObject, world })
            {
                go.SetActive(true);
            }
        }

        /// <summary>
        /// A GameObject at a world position: roots start inactive (Build activates them at the end),
        /// children are active unless <paramref name="active"/> is false.
        /// </summary>
        private static GameObject Make(string name, Transform parent, Vector3 position, bool active = false)
        {
            var go = new GameObject(name);
            go.SetActive(active && parent != null);
            go.transform.position = position;
            if (parent != null)
            {
                go.transform.SetParent(parent, true);
            }

            return go;
        }

        /// <summary>Sets a private serialized field, as the scene file would.</summary>
        private static void Set(object target, string field, object value)
        {
            Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }

            info.SetValue(target, value);
        }

        private static T Data<T>(string name, Action<T> fill) where T : ScriptableObject
        {
            T data = ScriptableObject.CreateInstance<T>();
            data.name = name;
            fill(data);
            return data;
        }

        private static StatisticsData Stat(StatisticsType type)
        {
            if (!_stats.TryGetValue(type, out StatisticsData data))
            {
                data = Data<StatisticsData>(type.ToString(), x => { x.statisticsType = type; x.statisticsName = type.ToString(); });
                _stats[type] = data;
            }

            return data;
        }

        private static Statistics MakeStatistics(params (StatisticsType type, float value)[] values)
        {
            var statistics = new Statistics();
            foreach ((StatisticsType type, float value) in values)
            {
                statistics.values.Add(new StatisticsValue(value, Stat(type)));
            }

            return statistics;
        }

        private static ResourceContainer GoldContainer(float amount)
        {
            var container = new ResourceContainer();
            Set(container, "values", new List<ResourceValue> { new ResourceValue(amount, _gold) });
            return container;
        }

        private static CreatureData MakeCreatureData(string name, int id, Creature prefab, CreatureTier tier, float health, float strength, float priority)
        {
            return Data<CreatureData>(name, x =>
            {
                x.creatureName = name;
                x.id = id;
                x.prefab = prefab;
                x.tier = tier;
                x.icons = new CreatureIcons();
                x.baseStatistics = MakeStatistics((StatisticsType.Health, health), (StatisticsType.MaxHealth, health),
                    (StatisticsType.Strenght, strength), (StatisticsType.DamageRange, 1), (StatisticsType.Armor, 0),
                    (StatisticsType.AttackRange, 1), (StatisticsType.MovmentRange, 4), (StatisticsType.MovmentSpeed, 2),
                    (StatisticsType.Priority, priority), (StatisticsType.Experience, 10), (StatisticsType.AttacksBack, 1));
                Clips(x);
            });
        }

        /// <summary>A hero reaches any target (AttackRange 99) and has an empty spell book.</summary>
        private static HeroData MakeHeroData(string name, int id, Hero prefab)
        {
            return Data<HeroData>(name, x =>
            {
                x.heroName = name;
                x.id = id;
                x.prefab = prefab;
                x.icons = new HeroIcons();
                x.spellBook = ScriptableObject.CreateInstance<SpellBook>();
                x.levelTable = new[] { 100f, 300f, 600f, 1000f };
                x.levelUpStatistics = MakeStatistics((StatisticsType.Strenght, 1));
                x.baseStatistics = MakeStatistics((StatisticsType.Strenght, 2), (StatisticsType.Mana, 10),
                    (StatisticsType.MaxMana, 10), (StatisticsType.ManaRegen, 1), (StatisticsType.Experience, 0),
                    (StatisticsType.Priority, 0), (StatisticsType.AttackRange, 99));
                Clips(x);
            });
        }

        /// <summary>
        /// The animation clips the art supplies: walk and idle 0.5 s, hit and death 0.2 s, attacks
        /// 0.3 s whose strike (DealDamage) lands at 0.2 s.
        /// </summary>
        private static void Clips(BattleUnitData data)
        {
            BattleUnitAnimations a = data.animations;
            a.idleEast = a.idleWest = a.moveEast = a.moveWest = new AnimationClip { length = 0.5f };
            a.hitEast = a.hitWest = a.deathEast = a.deathWest = new AnimationClip { length = 0.2f };
            var attack = new AnimationClip { length = 0.3f, events = new[] { new AnimationEvent { time = 0.2f, functionName = "DealDamage" } } };
            data.meleeAttack.attackEast = data.meleeAttack.attackWest = data.rangedAttack.attackEast = data.rangedAttack.attackWest = attack;
        }

        private static UnitData MakeUnitData(string name, int id, HeroData hero, Unit prefab, params CreatureCount[] creatures)
        {
            return Data<UnitData>(name, x =>
            {
                x.unitName = name;
                x.id = id;
                x.hero = hero;
                x.prefab = prefab;
                x.icons = new UnitIcons();
                x.movementPoints = 10;
                x.creatures = new CreatureCount[7];
                Array.Copy(creatures, x.creatures, creatures.Length);
            });
        }

        /// <summary>
        /// The world unit: a map object with an owner, a nav agent, the computer's hero logic, the
        /// path display for a person's hero, fog clearing, equipment slots (slot i holds
        /// EquipmentSlotType i) and its save item.
        /// </summary>
        private static Unit UnitTemplate(Transform prefabs)
        {
            GameObject go = Make("UnitPrefab", prefabs, Vector3.zero, true);
            go.AddComponent<SpriteRenderer>();
            // A unit's body (clicks, walk-in) is its own cell, so it hides no neighbour from clicks.
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            go.AddComponent<Game.World.Indicators.SpriteOutline>();
            BaseWorldObject baseWorldObject = go.AddComponent<BaseWorldObject>();
            // Armies treat neutrals as enemies, so neutral guards and garrisons can be fought.
            baseWorldObject.neutralIsEnemy = true;
            // Its reach, one node around (an attacker next to it is in range), on a child that raycasts ignore.
            BoxCollider2D reach = Child<BoxCollider2D>(go.transform, "Reach");
            reach.size = new Vector2(2.2f, 2.2f);
            reach.gameObject.layer = 2;
            Set(baseWorldObject, "interactable", reach.gameObject.AddComponent<Interactable>());
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            Unit unit = go.AddComponent<Unit>();
            go.AddComponent<TurnBasedNavAgent>().speed = 5;
            // Computer heroes attack the armies within 5 of them that their power rule accepts.
            go.AddComponent<HeroUnitSI>().enemyHeroSearch = 5;
            go.AddComponent<FogOfWarUnit>();
            go.AddComponent<UnitSaveItem>();
            EquipmentSlot[] slots = unit.equipment.Slots;
            for (int i = 0; i < slots.Length; i++)
            {
                object slot = slots[i];
                Set(slot, "equipmentSlotType", (EquipmentSlotType)i);
                slots[i] = (EquipmentSlot)slot;
            }

            GameObject end = Make("PathEnd", prefabs, Vector3.zero, true);
            end.AddComponent<SpriteRenderer>();
            end.AddComponent<BoxCollider2D>();
            end.AddComponent<Interactable>();
            GameObject arrow = Make("PathArrow", prefabs, Vector3.zero, true);
            arrow.AddComponent<SpriteRenderer>();
            arrow.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            PathIndicator indicator = go.AddComponent<PathIndicator>();
            Set(indicator, "pathEndIndicatorPrefab", end.AddComponent<PathEndIndicator>());
            Set(indicator, "pathNodeIndicatorPrefab", arrow.AddComponent<PathNodeIndicator>());
            return unit;
        }

        /// <summary>Renderer, clickable area one node around, outline, owner and interaction.</summary>
        private static void MapObject(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 2.2f);
            go.AddComponent<Game.World.Indicators.SpriteOutline>();
            // The engine sends clicks to the Interactable itself, so the object does not pass them on again.
            go.AddComponent<BaseWorldObject>().passMouseClickToInteractable = false;
            // A click from afar walks the active hero next to it.
            go.AddComponent<Interactable>().moveUnitIfNotInRange = true;
        }

        /// <summary>A player as its prefab holds it: fog team and save item.</summary>
        private static Player MakePlayer(string name, Fraction fraction, int team, int order, Color color, Transform parent)
        {
            Player player = Make(name, parent, Vector3.zero, true).AddComponent<Player>();
            player.playerData.name = name;
            player.playerData.fraction = fraction;
            player.playerData.isAi = true;
            player.playerData.team = team;
            player.playerData.tintColor = color;
            player.order = order;
            player.gameObject.AddComponent<FogOfWarTeam>().team = team;
            player.gameObject.AddComponent<PlayerSaveItem>();
            return player;
        }

        private static Unit PlaceHero(Player player, Unit prefab, Vector3 position)
        {
            Unit unit = Place(prefab, player.transform, position, player);
            unit.name = player.playerData.name + " hero";
            Set(player, "units", new List<Unit> { unit });
            return unit;
        }

        /// <summary>A clone of a map object template under parent, named as the template, owned by owner when given.</summary>
        private static T Place<T>(T prefab, Transform parent, Vector3 position, Player owner = null) where T : Component
        {
            T clone = Object.Instantiate(prefab, parent);
            clone.name = prefab.name;
            clone.transform.position = position;
            if (owner != null)
            {
                Set(clone.GetComponent<BaseWorldObject>(), "owner", owner);
            }

            return clone;
        }

        /// <summary>
        /// The host's run (before the first frame): each castle gets a dwelling of 6 footmen (20 gold
        /// each) a week, unbuilt, that its computer player's queue builds from turn 1.
        /// </summary>
        public static void AddDwellings()
        {
            CreatureData footman = GameObjectManager.Instance.creatureData[0];
            footman.cost = GoldContainer(20);
            CreatureBarracksBuildingData dwelling = Data<CreatureBarracksBuildingData>("Dwelling", x =>
            {
                x.CastleBuildingType = CastleBuildingType.CreatureBarracks1;
                x.Id = 1;
                Set(x, "creaturesLevelData", new List<CreatureBarracksBuildingLevelData> { new CreatureBarracksBuildingLevelData { cost = GoldContainer(300), creatureData = footman, unitsPerWeek = 6 } });
            });
            foreach (Castle castle in Object.FindObjectsOfType<Castle>())
            {
                castle.CastleData.buildings.Add(dwelling);
                castle.CastleData.siBuyCastleBuildingQueue = new SiBuyCastleBuildingQueue { siBuyCastleBuildings = new List<SiBuyCastleBuilding> { new SiBuyCastleBuilding { turn = 1, level = 1, castleBuildingData = dwelling } } };
            }
        }

        /// <summary>A castle with its data (a town hall giving 500 gold a day) and save item.</summary>
        private static Castle CastleTemplate(Transform prefabs, string name, int id)
        {
            TownHallBuildingData townHall = Data<TownHallBuildingData>("Town hall", x =>
            {
                x.CastleBuildingType = CastleBuildingType.TownHall;
                x.BuildingName = "Town hall";
                Set(x, "startLevel", 1);
                Set(x, "townHallLevelData", new List<TownHallBuildingLevelData> { new TownHallBuildingLevelData { resourcesPerWeek = GoldContainer(500) } });
            });
            GameObject go = Make(name, prefabs, Vector3.zero, true);
            MapObject(go);
            go.AddComponent<InstanceAudioMixer>();
            Castle castle = go.AddComponent<Castle>();
            castle.buildingData = Data<CastleData>(name, x =>
            {
                x.buildingName = name;
                x.id = id;
                x.castleNames = new List<string> { name };
                x.buildings = new List<CastleBuildingData> { townHall };
            });
            go.AddComponent<CastleSaveItem>();
            return castle;
        }

        /// <summary>Unowned, so it starts neutral (BaseWorldObject.Start) with a garrison from GameData.</summary>
        private static ResourceBuilding MineTemplate(Transform prefabs)
        {
            GameObject go = Make("Gold mine", prefabs, Vector3.zero, true);
            MapObject(go);
            ResourceBuilding mine = go.AddComponent<ResourceBuilding>();
            mine.prefabId = 1;
            mine.buildingData = Data<ResourceBuildingData>("Gold mine", x => { x.buildingName = "Gold mine"; x.id = 1; });
            mine.resourcesPerTurn = new List<ResourceValue> { new ResourceValue(100, _gold) };
            go.AddComponent<ResourceBuildingSaveItem>();
            return mine;
        }

        private static Resource GoldPileTemplate(Transform prefabs)
        {
            GameObject go = Make("Gold", prefabs, Vector3.zero, true);
            MapObject(go);
            go.AddComponent<AudioSource>();
            go.AddComponent<Game.Pathfinding.SingleNodeBlocker>();
            Resource pile = go.AddComponent<Resource>();
            pile.resourceValue = new ResourceValue(250, _gold);
            go.AddComponent<ResourceOnMapSaveItem>();
            return pile;
        }

        /// <summary>A pile template of another kind of resource, made as the gold pile is.</summary>
        private static Resource PileTemplate(Resource goldPile, ResourceData kind, float amount)
        {
            Resource pile = Object.Instantiate(goldPile, goldPile.transform.parent);
            pile.name = kind.resourceName;
            pile.resourceValue = new ResourceValue(amount, kind);
            return pile;
        }

        /// <summary>A kind of resource, named after its type.</summary>
        private static ResourceData ResourceKind(ResourceType type, int id)
        {
            return Data<ResourceData>(type.ToString(), x => { x.resourceType = type; x.resourceName = type.ToString(); x.id = id; });
        }

        /// <summary>A component on a new active child object.</summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            return Make(name, parent.transform, parent.transform.position, true).AddComponent<T>();
        }

        /// <summary>
        /// The battle screens as the UI canvas holds them: the result view, quick battle, the taunt
        /// dialogue and the guarded-building prompt under the UI; the turn queue and combat log
        /// under the battle UI.
        /// </summary>
        private static void BuildBattleViews(Transform ui, Transform battleUi)
        {
            BattleFeedbackView feedback = Make("BattleFeedbackView", ui, Vector3.zero, true).AddComponent<BattleFeedbackView>();
            feedback.gameObject.AddComponent<AudioSource>();
            ResultParts(feedback);
            QuickBattleView quick = Make("QuickBattleView", ui, Vector3.zero, true).AddComponent<QuickBattleView>();
            ResultParts(quick);
            Set(quick, "simulatingTransform", Child<RectTransform>(quick, "Simulating"));
            Set(quick, "logTransform", Child<RectTransform>(quick, "Log"));

            TauntMessageStartBattleView taunt = Make("TauntView", ui, Vector3.zero).AddComponent<TauntMessageStartBattleView>();
            Set(taunt, "attackerImage", Child<Image>(taunt, "AttackerImage"));
            Set(taunt, "defenderImage", Child<Image>(taunt, "DefenderImage"));
            Set(taunt, "dialog", Child<TextMeshProUGUI>(taunt, "Dialog"));
            Set(taunt, "unitName", Child<TextMeshProUGUI>(taunt, "UnitName"));
            Set(taunt, "scrollSpeed", 0.02f);
            Set(taunt, "nextMsgDelay", 0.5f);
            taunt.nextBtn = Child<Button>(taunt, "Next");
            BuildingStartBattleView prompt = Make("BuildingStartBattleView", ui, Vector3.zero).AddComponent<BuildingStartBattleView>();
            Set(prompt, "text", Child<TextMeshProUGUI>(prompt, "Text"));

            BattleQueueView queue = Make("Queue", battleUi, Vector3.zero, true).AddComponent<BattleQueueView>();
            queue.current = QueueItem(queue);
            queue.queueItems = new List<QueueItemView>();
            for (int i = 0; i < 8; i++)
            {
                queue.queueItems.Add(QueueItem(queue));
            }

            CombatLogView log = Make("CombatLog", battleUi, Vector3.zero, true).AddComponent<CombatLogView>();
            Set(log, "logsTransform", Make("Logs", log.transform, Vector3.zero, true).transform);
        }

        private static QueueItemView QueueItem(Component queue)
        {
            QueueItemView item = Child<QueueItemView>(queue, "QueueItem");
            item.icon = Child<Image>(item, "Icon");
            item.bgImage = item.gameObject.AddComponent<Image>();
            item.roundText = Child<TextMeshProUGUI>(item, "Round");
            item.unitsCountText = Child<TextMeshProUGUI>(item, "Count");
            return item;
        }

        /// <summary>A result screen's parts: both sides' panels, the won items' list and its template.</summary>
        private static void ResultParts(Component view)
        {
            Set(view, "attackerUnitView", SideView(view, "Attacker"));
            Set(view, "defenderUnitView", SideView(view, "Defender"));
            Set(view, "itemsTransform", Child<RectTransform>(view, "Items"));
            Set(view, "itemsTitleTransform", Child<RectTransform>(view, "ItemsTitle"));
            ArtifactDisplayItem item = Make("ArtifactDisplayItem", view.transform, Vector3.zero).AddComponent<ArtifactDisplayItem>();
            Set(item, "icon", item.gameObject.AddComponent<Image>());
            Set(view, "_artifactDisplayItemPrefab", item);
        }

        /// <summary>One side's panel: icon, names, win marker, XP widgets and seven lost-creature cells.</summary>
        private static BattleFeedbackUnitView SideView(Component parent, string name)
        {
            BattleFeedbackUnitView view = Child<BattleFeedbackUnitView>(parent, name);
            foreach (string field in new[] { "unitName", "playerName", "xpProgress", "xpGained" })
            {
                Set(view, field, Child<TextMeshProUGUI>(view, field));
            }

            Set(view, "unitIcon", Child<Image>(view, "unitIcon"));
            Set(view, "xpFill", Child<Image>(view, "xpFill"));
            Set(view, "winFeedbackTransform", Make("Win", view.transform, Vector3.zero, true).transform);
            var cells = new List<BattleFeedbackUnitLostCreatureView>();
            for (int i = 0; i < 7; i++)
            {
                BattleFeedbackUnitLostCreatureView cell = Child<BattleFeedbackUnitLostCreatureView>(view, "Lost" + i);
                cell.image = Child<Image>(cell, "Image");
                cell.bgImage = cell.gameObject.AddComponent<Image>();
                cell.lostText = Child<TextMeshProUGUI>(cell, "Text");
                cells.Add(cell);
            }

            Set(view, "battleFeedbackUnitLostCreatureViews", cells);
            return view;
        }

        /// <summary>
        /// The hex board battles (and the simulation of computer fights) are set on: 10 x 6 hexes,
        /// the attacker's start hexes in the first column, the defender's in the last; off the map, so
        /// its hexes' colliders take no map clicks.
        /// </summary>
        private static Battlefield BuildBattlefield(Transform parent)
        {
            GameObject go = Make("Battlefield", parent, new Vector3(100, 0, 0), true);
            HexGrid hexGrid = go.AddComponent<HexGrid>();
            Battlefield battlefield = go.AddComponent<Battlefield>();
            battlefield.hexGrid = hexGrid;
            battlefield.battlefieldBackground = Child<SpriteRenderer>(battlefield, "BattlefieldBackground");
            battlefield.battlefieldBackgroundOverlay = Child<SpriteRenderer>(battlefield, "BattlefieldBackgroundOverlay");
            for (int row = 0; row < 6; row++)
            {
                for (int column = 0; column < 10; column++)
                {
                    var coordinates = new HexCoordinates(column - row / 2, row);
                    GameObject hex = Make("Hex", go.transform, Vector3.zero, true);
                    // The layer the spell caster's cursor ray looks at.
                    hex.layer = 29;
                    hex.transform.localPosition = HexagonMath.ToPosition(1, HexOrientation.PointyTop, coordinates);
                    hex.AddComponent<SpriteRenderer>();
                    hex.AddComponent<CircleCollider2D>().radius = 0.85f;
                    HexNode node = hex.AddComponent<HexNode>();
                    node.isWalkable = true;
                    node.cost = 1;
                    Set(node, "spriteRenderer", hex.GetComponent<SpriteRenderer>());
                    Set(node, "fillSpriteRenderer", Child<SpriteRenderer>(node, "Fill"));
                    if (column == 0)
                    {
                        battlefield.attackerNodes.Add(node);
                    }
                    else if (column == 9)
                    {
                        battlefield.defenderNodes.Add(node);
                    }
                }
            }

            battlefield.attackerHeroTransform = Make("AttackerHero", go.transform, go.transform.position + new Vector3(-3, 4, 0), true).transform;
            battlefield.defenderHeroTransform = Make("DefenderHero", go.transform, go.transform.position + new Vector3(18, 4, 0), true).transform;
            battlefield.attackerHeroTransform2 = battlefield.attackerHeroTransform;
            battlefield.defenderHeroTransform2 = battlefield.defenderHeroTransform;
            return battlefield;
        }
    }
}
