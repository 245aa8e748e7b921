using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Data;
using Game.HexGrids;
using Game.World.Cameras;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.GameObjectStatistics;
using Host;
using Utils;
using Spells;
using Testowe.Spele;
using UI.Battle.BattleFeedbackViews;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The host's World scene made ready for a battle between its two heroes (20 footmen each):
    /// player A's hero attacks and is human unless told otherwise, player B's hero defends for the
    /// computer. Adds what the scene lacks for a human at the battlefield: an event system, the
    /// world camera's mover, the results view, clips and a cost of 1 on every hex. Errors logged
    /// by messages and coroutines are captured.
    /// </summary>
    public sealed class BattleSetup : IDisposable
    {
        private readonly TextWriter _console = Console.Error;
        private readonly StringWriter _errors = new StringWriter();
        public readonly Unit Attacker;
        public readonly Unit Defender;
        public bool? AttackerWon;

        public BattleSetup(bool humanAttacker = true)
        {
            Console.SetError(_errors);
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            SceneManager.LoadScene(WorldScene.Name);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("CameraCollider").AddComponent<BoxCollider2D>().enabled = false;
            WorldManagerCamera().gameObject.AddComponent<CameraMovement>();
            var players = GameManager.Instance.players;
            players[0].playerData.isAi = !humanAttacker;
            Attacker = players[0].GetUnits().Single();
            Defender = players[1].GetUnits().Single();
            foreach (HexNode hex in Grid.hexes.Values)
            {
                hex.cost = 1;
            }

            foreach (BattleUnit unit in Units(Attacker).Concat(Units(Defender)))
            {
                AddClips(unit.battleUnitData);
            }

            // The creature prefab's speed hook: the battle speed setting drives the walk.
            foreach (Creature creature in Attacker.creatures.Concat(Defender.creatures).Where(x => x != null))
            {
                var speed = creature.gameObject.AddComponent<EntitySpeed>();
                speed.eventName = "battleSpeed";
                speed.entitySpeedEvent.AddListener(creature.SetSpeed);
            }

            foreach (Hero hero in new[] { Attacker.hero, Defender.hero })
            {
                hero.heroData.spellBook = ScriptableObject.CreateInstance<SpellBook>();
                hero.gameObject.AddComponent<SpellCaster>();
                hero.statistics.values.Add(new StatisticsValue { value = 99, statisticsData = Attacker.creatures[0].statistics[StatisticsType.AttackRange].statisticsData });
            }

            DradariaSettings.SettingsManager.Settings.showTaunts = false;
            Fill(new GameObject("CombatLog").AddComponent<UI.Battle.CombatLogView>());
            var view = new GameObject("BattleFeedbackView");
            view.AddComponent<AudioSource>();
            TestWorld.Set(Manager, "_battleFeedbackView", Fill(view.AddComponent<BattleFeedbackView>()));
            EngineLoop.RunFrames(3);
        }

        /// <summary>Sets a statistic of a battle unit (its data's base value copied at Init).</summary>
        public static void Stat(BattleUnit unit, StatisticsType type, float value) => unit.statistics[type].value = value;

        /// <summary>Hex distance between two units' hexes.</summary>
        public static int Distance(BattleUnit a, BattleUnit b) => a.HexNode.hexCoordinates.GetDistance(b.HexNode.hexCoordinates);

        public static BattleManager Manager => BattleManager.Instance;
        public static HexGrid Grid => BattleManager.Instance.battlefield.hexGrid;
        public string Errors => _errors.ToString();

        public void Start() => GameManager.Instance.StartBattle(Attacker, Defender, won => AttackerWon = won);

        /// <summary>Starts the battle and runs until the first unit's turn.</summary>
        public BattleUnit StartAndWaitFirstTurn()
        {
            Start();
            RunUntil(() => Manager.current != null);
            return Manager.current;
        }

        /// <summary>
        /// Runs frames until the condition holds (at most max frames). Stands in for the attack
        /// clips' animation event too: a unit whose attack has not struck yet deals its damage.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int max = 3000)
        {
            for (var i = 0; i < max && !done(); i++)
            {
                foreach (BattleUnit unit in UnityEngine.Object.FindObjectsOfType<BattleUnit>())
                {
                    var attack = TestWorld.Get<Game.Battle.BattleUnits.BattleUnitEvents.AttackEvent>(unit, "AttackEvent");
                    if (attack != null && attack.Source == unit && !attack.AttackEnded)
                    {
                        unit.DealDamage();
                    }
                }

                EngineLoop.RunFrame();
            }

            return done();
        }

        /// <summary>Clicks a world position with the left button, as seen by the battle camera.</summary>
        public static void Click(Vector3 position)
        {
            Input.mousePosition = Manager.BattleCamera.WorldToScreenPoint(position);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
            Input.mousePosition = new Vector3(-5000, -5000, 0);
        }

        /// <summary>Moves the mouse onto a world position and leaves it there for a frame.</summary>
        public static void Hover(Vector3 position)
        {
            Input.mousePosition = Manager.BattleCamera.WorldToScreenPoint(position);
            EngineLoop.RunFrame();
        }

        /// <summary>A clip of the given length, as the art would supply.</summary>
        public static AnimationClip Clip(float length) => new AnimationClip { length = length };

        private static void AddClips(BattleUnitData data)
        {
            var a = data.animations;
            a.idleEast = a.idleWest = a.moveEast = a.moveWest = Clip(0.5f);
            a.hitEast = a.hitWest = a.deathEast = a.deathWest = Clip(0.2f);
            data.meleeAttack.attackEast = data.meleeAttack.attackWest = data.rangedAttack.attackEast = data.rangedAttack.attackWest = Clip(0.3f);
        }

        /// <summary>The hero and creature stacks of an army.</summary>
        public static BattleUnit[] Units(Unit unit) => new BattleUnit[] { unit.hero }.Concat(unit.creatures).Where(x => x != null).ToArray();

        private static Transform WorldManagerCamera() => GameObject.Find("WorldCamera").transform;

        /// <summary>
        /// Gives a view what its prefab wires in the inspector: every empty serialized field of a
        /// component kind gets a child holding one, every empty list of views seven filled ones.
        /// </summary>
        public static T Fill<T>(T component) where T : Component
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }

                    Type kind = field.FieldType;
                    if (typeof(Component).IsAssignableFrom(kind) && field.GetValue(component) as Component == null)
                    {
                        field.SetValue(component, Child(component, kind));
                    }
                    else if (kind.IsGenericType && typeof(Component).IsAssignableFrom(kind.GetGenericArguments()[0]) && field.GetValue(component) is IList list && list.Count == 0)
                    {
                        for (var i = 0; i < 7; i++)
                        {
                            list.Add(Child(component, kind.GetGenericArguments()[0]));
                        }
                    }
                }
            }

            return component;
        }

        private static Component Child(Component parent, Type kind)
        {
            var go = new GameObject(kind.Name);
            go.transform.SetParent(parent.transform);
            Component child = kind == typeof(Transform) ? go.transform : go.AddComponent(kind);
            return kind.Namespace != null && kind.Namespace.StartsWith("UI") ? Fill(child) : child;
        }

        public void Dispose() => Console.SetError(_console);
    }
}
