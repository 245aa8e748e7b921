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
using SaveSystem;
using SI;
using Steamworks.NET;
using TMPro;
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
    /// managers look up by name, the managers, a 20 x 20 map with two computer players (a hero and a
    /// castle each), a neutral guard, a mine, two gold piles and the waypoints the computer heroes
    /// roam. Every object is made inactive, filled in, then activated in dependency order.
    /// </summary>
    public static class WorldScene
    {
        public const string Name = "World";
        private const int MapSize = 20;

        private static readonly Dictionary<StatisticsType, StatisticsData> _stats = new Dictionary<StatisticsType, StatisticsData>();
        private static ResourceData _gold;

        public static void Build()
        {
            _stats.Clear();
            _gold = Data<ResourceData>("Gold", x => { x.resourceType = ResourceType.Gold; x.resourceName = "Gold"; });

            // Templates ("prefabs"): never active in the scene, far from the map.
            GameObject prefabs = Make("Prefabs", null, new Vector3(-1000, -1000, 0));
            Unit unitPrefab = UnitTemplate(prefabs.transform);
            Hero heroPrefab = Make("HeroPrefab", prefabs.transform, Vector3.zero, true).AddComponent<Hero>();
            Creature creaturePrefab = Make("CreaturePrefab", prefabs.transform, Vector3.zero, true).AddComponent<Creature>();

            CreatureData footman = MakeCreatureData("Footman", creaturePrefab, CreatureTier.Tier1, 12, 4, 3);
            CreatureData wolf = MakeCreatureData("Wolf", creaturePrefab, CreatureTier.Tier1, 6, 2, 5);
            UnitData heroA = MakeUnitData("Hero A", MakeHeroData("Anna", heroPrefab), unitPrefab, new CreatureCount { creatureData = footman, count = 20 });
            UnitData heroB = MakeUnitData("Hero B", MakeHeroData("Boris", heroPrefab), unitPrefab, new CreatureCount { creatureData = footman, count = 20 });
            UnitData guard = MakeUnitData("Guard", null, unitPrefab);
            UnitData garrison = MakeUnitData("Garrison", null, unitPrefab, new CreatureCount { creatureData = wolf, count = 3 });
            LevelData level = Data<LevelData>("Skirmish", x => { x.title = "Skirmish"; x.sceneName = Name; });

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
            worldCamera.gameObject.AddComponent<FogOfWarLegacy>();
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
            GameObject battleCamera = Make("BattleCamera", null, new Vector3(8, 4, -10));
            battleCamera.AddComponent<Camera>();

            // Scene-wide singletons.
            GameObject services = Make("Services", null, Vector3.zero);
            services.AddComponent<GameAudioMixer>();
            services.AddComponent<SaveManager>();
            services.AddComponent<GameObjectManager>().levelData.Add(level);
            services.AddComponent<TipsManager>();
            services.AddComponent<SteamAchievementsManager>();
            GameData gameData = services.AddComponent<GameData>();
            gameData.buildingBaseUnitPrefab = unitPrefab;
            gameData.buildingBaseUnitData = garrison;
            SiSharedData siSharedData = services.AddComponent<SiSharedData>();

            // UI the managers call without checks; views stay inactive (only humans open them).
            GameObject ui = Make("UI", null, Vector3.zero);
            BuildingsViewsManager buildingsViews = Make("BuildingsViews", ui.transform, Vector3.zero, true).AddComponent<BuildingsViewsManager>();
            Set(buildingsViews, "castleView", Make("CastleView", buildingsViews.transform, Vector3.zero).AddComponent<CastleView>());
            Set(buildingsViews, "defaultBuildingView", Make("DefaultBuildingView", buildingsViews.transform, Vector3.zero).AddComponent<DefaultBuildingView>());
            Set(buildingsViews, "creatureBarracksWorldBuildingView", Make("CreatureBarracksView", buildingsViews.transform, Vector3.zero).AddComponent<CreatureBarracksWorldBuildingView>());
            Set(buildingsViews, "rewardsBuildingView", Make("RewardsView", buildingsViews.transform, Vector3.zero).AddComponent<RewardsBuildingView>());
            GameObject battleUi = Make("BattleUI", ui.transform, Vector3.zero, true);
            battleUi.AddComponent<BattleUI>();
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
            GameManager gameManager = Make("GameManager", managers.transform, Vector3.zero, true).AddComponent<GameManager>();
            gameManager.levelData = level;

            // Players: two computer players and the neutral one.
            GameObject playersRoot = Make("Players", null, Vector3.zero);
            Player neutral = Make("NeutralPlayer", playersRoot.transform, Vector3.zero, true).AddComponent<Player>();
            neutral.playerData.name = "Neutral";
            neutral.playerData.fraction = Fraction.Neutral;
            Player playerA = MakePlayer("Poland", Fraction.Poland, 1, 0, Color.red, playersRoot.transform);
            Player playerB = MakePlayer("USA", Fraction.USA, 2, 1, Color.blue, playersRoot.transform);
            gameManager.neutralPlayer = neutral;
            gameManager.players = new List<Player> { playerA, playerB };
            Unit unitA = PlaceHero(playerA, unitPrefab, new Vector3(-5, -7, 0));
            Unit unitB = PlaceHero(playerB, unitPrefab, new Vector3(5, 7, 0));
            PlaceCastle(playerA, "Krakow", new Vector3(-7, -7, 0));
            PlaceCastle(playerB, "Boston", new Vector3(7, 7, 0));

            // Neutral map objects: a mine, two gold piles, a guard spawned by the game's spawner.
            GameObject world = Make("WorldObjects", null, Vector3.zero);
            PlaceMine(world.transform, new Vector3(0, -6, 0));
            PlaceGoldPile(world.transform, new Vector3(-3, 0, 0));
            PlaceGoldPile(world.transform, new Vector3(3, 0, 0));
            UnitSpanner spawner = Make("GuardSpawner", world.transform, new Vector3(0, 4, 0), true).AddComponent<UnitSpanner>();
            spawner.unitPrefab = unitPrefab;
            spawner.unitData = new List<UnitData> { guard };
            spawner.unitCreatureSlots = new[]
            {
                new UnitCreatureSlot
                {
                    unitCreatureSpawns = new List<UnitCreatureSpawn>
                    {
                        new UnitCreatureSpawn { creatureData = wolf, range = new MinMaxValueI(3, 5) }
                    }
                }
            };

            // Waypoints the computer heroes roam between.
            WayPointContainer wayPoints = Make("WayPoints", world.transform, Vector3.zero, true).AddComponent<WayPointContainer>();
            foreach (Vector3 position in new[] { new Vector3(-3, 1, 0), new Vector3(3, 1, 0), new Vector3(0, -5, 0), new Vector3(0, 3, 0), new Vector3(-6, 5, 0), new Vector3(6, -5, 0) })
            {
                WayPoint wayPoint = Make("WayPoint", wayPoints.transform, position, true).AddComponent<WayPoint>();
                wayPoint.searchRange = 3;
                wayPoint.ignoreFilter = true;
            }

            siSharedData.wayPointContainers = new List<WayPointContainer> { wayPoints };

            // Activation, in the order Awake/OnEnable read each other: cameras, services and UI, then
            // managers (GameManager last), then players and map objects.
            foreach (GameObject go in new[] { cameraCollider, eventSystem, worldCamera.gameObject, miniMapCamera, mapCanvas, castleCamera, defaultCamera, battleCamera, services, ui, managers, playersRoot, world })
            {
                go.SetActive(true);
            }

            // The scene file holds each hero's army; here the unit data builds it.
            unitA.Init(heroA);
            unitB.Init(heroB);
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

        private static CreatureData MakeCreatureData(string name, Creature prefab, CreatureTier tier, float health, float strength, float priority)
        {
            return Data<CreatureData>(name, x =>
            {
                x.creatureName = name;
                x.prefab = prefab;
                x.tier = tier;
                x.icons = new CreatureIcons();
                x.baseStatistics = MakeStatistics((StatisticsType.Health, health), (StatisticsType.MaxHealth, health),
                    (StatisticsType.Strenght, strength), (StatisticsType.DamageRange, 1), (StatisticsType.Armor, 0),
                    (StatisticsType.AttackRange, 1), (StatisticsType.MovmentRange, 4), (StatisticsType.MovmentSpeed, 2),
                    (StatisticsType.Priority, priority), (StatisticsType.Experience, 10), (StatisticsType.AttacksBack, 1));
            });
        }

        private static HeroData MakeHeroData(string name, Hero prefab)
        {
            return Data<HeroData>(name, x =>
            {
                x.heroName = name;
                x.prefab = prefab;
                x.icons = new HeroIcons();
                x.levelTable = new[] { 100f, 300f, 600f, 1000f };
                x.levelUpStatistics = MakeStatistics((StatisticsType.Strenght, 1));
                x.baseStatistics = MakeStatistics((StatisticsType.Strenght, 2), (StatisticsType.Mana, 10),
                    (StatisticsType.MaxMana, 10), (StatisticsType.ManaRegen, 1), (StatisticsType.Experience, 0),
                    (StatisticsType.Priority, 0));
            });
        }

        private static UnitData MakeUnitData(string name, HeroData hero, Unit prefab, params CreatureCount[] creatures)
        {
            return Data<UnitData>(name, x =>
            {
                x.unitName = name;
                x.hero = hero;
                x.prefab = prefab;
                x.icons = new UnitIcons();
                x.movementPoints = 10;
                x.creatures = new CreatureCount[7];
                Array.Copy(creatures, x.creatures, creatures.Length);
            });
        }

        /// <summary>The world unit: a map object with an owner, a nav agent and the computer's hero logic.</summary>
        private static Unit UnitTemplate(Transform prefabs)
        {
            GameObject go = Make("UnitPrefab", prefabs, Vector3.zero, true);
            MapObject(go);
            // Armies treat neutrals as enemies, so neutral guards and garrisons can be fought.
            go.GetComponent<BaseWorldObject>().neutralIsEnemy = true;
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            Unit unit = go.AddComponent<Unit>();
            go.AddComponent<TurnBasedNavAgent>().speed = 5;
            go.AddComponent<HeroUnitSI>();
            return unit;
        }

        /// <summary>Renderer, clickable area one node around, outline, owner and interaction.</summary>
        private static void MapObject(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 2.2f);
            go.AddComponent<Game.World.Indicators.SpriteOutline>();
            go.AddComponent<BaseWorldObject>();
            go.AddComponent<Interactable>();
        }

        private static Player MakePlayer(string name, Fraction fraction, int team, int order, Color color, Transform parent)
        {
            Player player = Make(name, parent, Vector3.zero, true).AddComponent<Player>();
            player.playerData.name = name;
            player.playerData.fraction = fraction;
            player.playerData.isAi = true;
            player.playerData.team = team;
            player.playerData.tintColor = color;
            player.order = order;
            return player;
        }

        private static Unit PlaceHero(Player player, Unit prefab, Vector3 position)
        {
            Unit unit = Object.Instantiate(prefab, player.transform);
            unit.name = player.playerData.name + " hero";
            unit.transform.position = position;
            Set(unit.BaseWorldObject, "owner", player);
            Set(player, "units", new List<Unit> { unit });
            return unit;
        }

        private static void PlaceCastle(Player player, string name, Vector3 position)
        {
            TownHallBuildingData townHall = Data<TownHallBuildingData>("Town hall", x =>
            {
                x.CastleBuildingType = CastleBuildingType.TownHall;
                x.BuildingName = "Town hall";
                Set(x, "startLevel", 1);
                Set(x, "townHallLevelData", new List<TownHallBuildingLevelData> { new TownHallBuildingLevelData { resourcesPerWeek = GoldContainer(500) } });
            });
            CastleData castleData = Data<CastleData>(name, x =>
            {
                x.buildingName = name;
                x.castleNames = new List<string> { name };
                x.buildings = new List<CastleBuildingData> { townHall };
            });
            GameObject go = Make(name, player.transform, position, true);
            MapObject(go);
            go.AddComponent<InstanceAudioMixer>();
            Castle castle = go.AddComponent<Castle>();
            castle.buildingData = castleData;
            Set(castle.BaseWorldObject, "owner", player);
        }

        /// <summary>Unowned, so it starts neutral (BaseWorldObject.Start) with a garrison from GameData.</summary>
        private static void PlaceMine(Transform parent, Vector3 position)
        {
            GameObject go = Make("Gold mine", parent, position, true);
            MapObject(go);
            ResourceBuilding mine = go.AddComponent<ResourceBuilding>();
            mine.buildingData = Data<ResourceBuildingData>("Gold mine", x => x.buildingName = "Gold mine");
            mine.resourcesPerTurn = new List<ResourceValue> { new ResourceValue(100, _gold) };
        }

        private static void PlaceGoldPile(Transform parent, Vector3 position)
        {
            GameObject go = Make("Gold", parent, position, true);
            MapObject(go);
            go.AddComponent<AudioSource>();
            go.AddComponent<Game.Pathfinding.SingleNodeBlocker>();
            go.AddComponent<Resource>().resourceValue = new ResourceValue(250, _gold);
        }

        /// <summary>
        /// The hex board battles (and the simulation of computer fights) are set on: 10 x 6 hexes,
        /// the attacker's start hexes in the first column, the defender's in the last.
        /// </summary>
        private static Battlefield BuildBattlefield(Transform parent)
        {
            GameObject go = Make("Battlefield", parent, Vector3.zero, true);
            HexGrid hexGrid = go.AddComponent<HexGrid>();
            Battlefield battlefield = go.AddComponent<Battlefield>();
            battlefield.hexGrid = hexGrid;
            battlefield.battlefieldBackground = Make("BattlefieldBackground", go.transform, go.transform.position, true).AddComponent<SpriteRenderer>();
            battlefield.battlefieldBackgroundOverlay = Make("BattlefieldBackgroundOverlay", go.transform, go.transform.position, true).AddComponent<SpriteRenderer>();
            for (int row = 0; row < 6; row++)
            {
                for (int column = 0; column < 10; column++)
                {
                    var coordinates = new HexCoordinates(column - row / 2, row);
                    GameObject hex = Make("Hex", go.transform, Vector3.zero, true);
                    hex.transform.localPosition = HexagonMath.ToPosition(1, HexOrientation.PointyTop, coordinates);
                    hex.AddComponent<SpriteRenderer>();
                    hex.AddComponent<CircleCollider2D>().radius = 0.85f;
                    HexNode node = hex.AddComponent<HexNode>();
                    node.isWalkable = true;
                    Set(node, "spriteRenderer", hex.GetComponent<SpriteRenderer>());
                    Set(node, "fillSpriteRenderer", Make("Fill", hex.transform, hex.transform.position, true).AddComponent<SpriteRenderer>());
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
