using System.Linq;
using System.Reflection;
using Game.World;
using Game.World.GameManagers;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Interactables;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.Inventories.Artifacts;
using SaveSystem;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// World-map pieces several tests need, made as the World scene and its prefabs hold them:
    /// templates are children of an inactive, DontDestroyOnLoad "Prefabs" object and are cloned
    /// with Object.Instantiate; data assets come from ScriptableObject.CreateInstance. Make one per
    /// test in the test's constructor body: a field initializer would run before EngineTest's reset
    /// and lose it. The scene's TurnManager is made with it, since players and units subscribe to
    /// it when they wake.
    /// </summary>
    public class TestWorld
    {
        private readonly Transform _prefabs;
        private Unit _unitPrefab;
        private Creature _creaturePrefab;
        private Hero _heroPrefab;

        public TestWorld()
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            _prefabs = prefabs.transform;
            new GameObject("TurnManager").AddComponent<TurnManager>();
        }

        /// <summary>A data asset with the name its file would give it.</summary>
        public static T Data<T>(string name) where T : ScriptableObject
        {
            var data = ScriptableObject.CreateInstance<T>();
            data.name = name;
            return data;
        }

        /// <summary>A creature kind cloned from the shared creature template.</summary>
        public CreatureData CreatureData(string name)
        {
            var data = Data<CreatureData>(name);
            data.creatureName = name;
            data.prefab = _creaturePrefab ??= Template("CreaturePrefab").AddComponent<Creature>();
            return data;
        }

        /// <summary>A hero cloned from the shared hero template.</summary>
        public HeroData HeroData(string name)
        {
            var data = Data<HeroData>(name);
            data.heroName = name;
            data.prefab = _heroPrefab ??= Template("HeroPrefab").AddComponent<Hero>();
            return data;
        }

        /// <summary>An active player object, as the scene holds it under "Players".</summary>
        public static Player Player(string name, bool isAi = true, Fraction fraction = Fraction.Poland)
        {
            var player = new GameObject(name).AddComponent<Player>();
            player.playerData.name = name;
            player.playerData.isAi = isAi;
            player.playerData.fraction = fraction;
            return player;
        }

        /// <summary>
        /// An army for owner, spawned as UnitSpanner does it: a clone of the unit template (a map
        /// object with owner, interaction and the Unit), Init from its UnitData, the owner set,
        /// then registered with the player.
        /// </summary>
        public Unit SpawnUnit(Player owner, HeroData hero, params (CreatureData kind, int count)[] army)
        {
            var data = Data<UnitData>("Army");
            data.hero = hero;
            data.prefab = _unitPrefab ??= UnitTemplate();
            for (var i = 0; i < army.Length; i++)
            {
                data.creatures[i] = new CreatureCount { creatureData = army[i].kind, count = army[i].count };
            }

            var unit = Object.Instantiate(data.prefab);
            unit.Init(data);
            unit.BaseWorldObject.SetStartOwner(owner);
            owner.AddUnit(unit);
            return unit;
        }

        /// <summary>
        /// The GameManager holding the players and the neutral player, with the SaveManager its
        /// IsLoaded asks. Its object is left inactive: its Awake and Start (the state managers,
        /// the first turn, the camera) only run once a test activates it; Instance finds it anyway.
        /// </summary>
        public static GameManager GameManager(Player neutral, params Player[] players)
        {
            new GameObject("SaveManager").AddComponent<SaveManager>();
            var go = new GameObject("GameManager");
            go.SetActive(false);
            var gameManager = go.AddComponent<GameManager>();
            gameManager.neutralPlayer = neutral;
            gameManager.players.AddRange(players);
            return gameManager;
        }

        /// <summary>
        /// A map object of kind T at position, as its prefab holds it (renderer, clickable area one
        /// node around, owner, interaction), made inactive so the caller fills it before waking it.
        /// </summary>
        public static T MapObject<T>(string name, Vector3 position) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 2.2f);
            go.AddComponent<BaseWorldObject>();
            go.AddComponent<Interactable>();
            return go.AddComponent<T>();
        }

        /// <summary>A component on a new active child of parent, as a view's prefab holds its parts.</summary>
        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Gives a view what its prefab wires in the inspector: every empty serialized field of a
        /// component kind gets a child holding one (filled in turn when a UI view), every empty
        /// list of components seven.
        /// </summary>
        public static T Fill<T>(T view) where T : Component
        {
            for (var type = view.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var kind = field.FieldType;
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }

                    if (typeof(Component).IsAssignableFrom(kind) && field.GetValue(view) as Component == null)
                    {
                        field.SetValue(view, Part(view, kind));
                    }
                    else if (kind.IsGenericType && typeof(Component).IsAssignableFrom(kind.GetGenericArguments()[0]) && field.GetValue(view) is System.Collections.IList list && list.Count == 0)
                    {
                        for (var i = 0; i < 7; i++)
                        {
                            list.Add(Part(view, kind.GetGenericArguments()[0]));
                        }
                    }
                }
            }

            return view;
        }

        /// <summary>A price (or income) of amount of one resource, as an asset holds it.</summary>
        public static ResourceContainer Price(ResourceData resource, float amount)
        {
            var price = new ResourceContainer();
            Set(price, "values", new System.Collections.Generic.List<ResourceValue> { new ResourceValue(amount, resource) });
            return price;
        }

        /// <summary>Castle building data of type T with its levels in its typed level list field, as the asset holds it.</summary>
        public static T CastleBuilding<T>(CastleBuildingType type, string field, int startLevel, params CastleBuildingLevelData[] levels)
            where T : CastleBuildingData
        {
            var data = TestWorld.Data<T>(type.ToString());
            data.CastleBuildingType = type;
            data.BuildingName = type.ToString();
            data.Id = (int)type + 1;
            Set(data, "startLevel", startLevel);
            var list = System.Activator.CreateInstance(Get<object>(data, field)?.GetType()
                ?? typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
            foreach (var level in levels)
            {
                ((System.Collections.IList)list).Add(level);
            }

            Set(data, field, list);
            return data;
        }

        /// <summary>How many creatures of the named kind an army holds, over all its stacks.</summary>
        public static int Count(Unit unit, string kind) =>
            unit.creatures.Where(x => x != null && x.creatureData.creatureName == kind).Sum(x => x.count);

        /// <summary>A player's castle on the map, by its owner (set in the scene file, so also before its Start).</summary>
        public static Castle CastleOf(Player owner) => Object.FindObjectsOfType<Castle>().Single(x => x.owner == owner);

        /// <summary>The creature counts of an army's seven slots, 0 for an empty one.</summary>
        public static int[] Counts(Unit unit) => unit.creatures.Select(x => x == null ? 0 : x.count).ToArray();

        /// <summary>The text of a view's label field.</summary>
        public static string Text(object view, string field) => Get<TMPro.TextMeshProUGUI>(view, field).text;

        /// <summary>A taunt collection asset holding these lines.</summary>
        public static TauntMessages.TauntMessageCollection Taunts(params TauntMessages.TauntMessage[] lines)
        {
            var collection = Data<TauntMessages.TauntMessageCollection>("Taunts");
            collection.tauntMessages.AddRange(lines);
            return collection;
        }

        /// <summary>Sets a private serialized field, as the scene file would.</summary>
        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        /// <summary>Reads a private serialized field, as the inspector would show it.</summary>
        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        private static FieldInfo Field(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return info;
                }
            }

            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        private static Component Part(Component parent, System.Type kind)
        {
            var go = new GameObject(kind.Name);
            go.transform.SetParent(parent.transform);
            var part = kind == typeof(Transform) ? go.transform : go.AddComponent(kind);
            return kind.Namespace != null && kind.Namespace.StartsWith("UI") ? Fill(part) : part;
        }

        private GameObject Template(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(_prefabs);
            return go;
        }

        /// <summary>The unit prefab: clickable map object, its equipment slot i holding EquipmentSlotType i.</summary>
        private Unit UnitTemplate()
        {
            var go = Template("UnitPrefab");
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<BaseWorldObject>();
            go.AddComponent<Interactable>();
            var unit = go.AddComponent<Unit>();
            var slots = unit.equipment.Slots;
            for (var i = 0; i < slots.Length; i++)
            {
                object slot = slots[i];
                Set(slot, "equipmentSlotType", (EquipmentSlotType)i);
                slots[i] = (EquipmentSlot)slot;
            }

            return unit;
        }
    }
}
