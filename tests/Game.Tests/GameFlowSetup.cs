using System.Linq;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.PathFinders;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Seats of the host's World scene for the game-flow tests; clicks go through the world
    /// camera as the mouse would.
    /// </summary>
    internal static class FlowScene
    {
        public static Player Player(string name) => GameManager.Instance.players.Single(x => x.playerData.name == name);

        public static Unit Hero(Player player) => player.GetUnits().Single();

        /// <summary>Hands a seat to a person (before the first frame, when the first turn starts).</summary>
        public static Player Human(string name)
        {
            Player player = Player(name);
            player.playerData.isAi = false;
            return player;
        }

        /// <summary>A left click (press, then release a frame later) on a world position.</summary>
        public static void Click(Vector3 world)
        {
            Input.mousePosition = WorldManager.Instance.WorldCamera.WorldToScreenPoint(world);
            Input.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            Input.SetMouseButton(0, false);
            EngineLoop.RunFrame();
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }

        /// <summary>A first click on a world position: the hero's path there is planned; its end marker, shown.</summary>
        public static PathEndIndicator PlanPath(Unit hero, Vector3 world)
        {
            Click(world);
            PathEndIndicator end = hero.PathIndicator.pathEndIndicator;
            Xunit.Assert.True(Game.Tests.EngineTest.RunUntil(() => end.gameObject.activeSelf, 50));
            return end;
        }
    }
}
