using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using Game.World.Players.Units;
using Game.World.GameObjectStatistics;
using Host;
using Prefabs.Spells.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The host's World scene made ready for a battle between its two heroes (20 footmen each):
    /// player A's hero attacks for a human, player B's hero defends for the computer. Taunts are off.
    /// </summary>
    public sealed class BattleSetup
    {
        public readonly Unit Attacker;
        public readonly Unit Defender;
        public bool? AttackerWon;

        public BattleSetup()
        {
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            SceneManager.LoadScene(WorldScene.Name);
            var players = GameManager.Instance.players;
            players[0].playerData.isAi = false;
            Attacker = players[0].GetUnits().Single();
            Defender = players[1].GetUnits().Single();
            DradariaSettings.SettingsManager.Settings.showTaunts = false;
            EngineLoop.RunFrames(3);
        }

        /// <summary>Sets a statistic of a battle unit (its data's base value copied at Init).</summary>
        public static void Stat(BattleUnit unit, StatisticsType type, float value) => unit.statistics[type].value = value;

        /// <summary>Hex distance between two units' hexes.</summary>
        public static int Distance(BattleUnit a, BattleUnit b) => a.HexNode.hexCoordinates.GetDistance(b.HexNode.hexCoordinates);

        public static BattleManager Manager => BattleManager.Instance;
        public static HexGrid Grid => BattleManager.Instance.battlefield.hexGrid;

        public void Start() => GameManager.Instance.StartBattle(Attacker, Defender, won => AttackerWon = won);

        /// <summary>Starts the battle and runs until the first unit's turn.</summary>
        public BattleUnit StartAndWaitFirstTurn()
        {
            Start();
            EngineTest.RunUntil(() => Manager.current != null);
            return Manager.current;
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

        /// <summary>A spell asset as the designer fills it.</summary>
        public static T NewSpell<T>(int id, SpellCastTarget target, SpellTeamTarget team, int cost, float damage = 0, int range = 0) where T : Spell
        {
            var spell = TestWorld.Data<T>("Spell" + id);
            spell.id = id;
            spell.spellName = "Spell" + id;
            spell.spellCastTarget = target;
            spell.spellTeamTarget = team;
            spell.manaCost = cost;
            spell.damage = damage;
            spell.tilesRange = range;
            return spell;
        }

        /// <summary>The hero and creature stacks of an army.</summary>
        public static BattleUnit[] Units(Unit unit) => new BattleUnit[] { unit.hero }.Concat(unit.creatures).Where(x => x != null).ToArray();
    }
}
