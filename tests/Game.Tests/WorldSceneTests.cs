using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start (host/): the World scene, as the host runs it, goes on by itself with two computer
    /// players.
    /// </summary>
    public class WorldSceneTests : EngineTest
    {
        [Fact]
        public void WorldScene_ComputerPlayersPlayDays()
        {
            LoadWorldScene();
            WorldScene.AddDwellings();
            List<Player> players = GameManager.Instance.players.ToList();
            List<Vector3> start = players.Select(x => x.GetUnits().Single().transform.position).ToList();
            List<float> gold = players.Select(GoldOf).ToList();
            var turns = new List<Player>();
            TurnManager.Instance.OnPlayerChanged += turns.Add;

            // Heroes have left their start by day 3 (on day 3 one fetches its castle's units there).
            Assert.True(RunUntil(() => TurnManager.Instance.turn == 3, 2 * Program.FramesPerDayCap));
            for (var i = 0; i < players.Count; i++)
            {
                Assert.NotEqual(start[i], players[i].GetUnits().Single().transform.position);
            }

            Assert.True(RunUntil(() => TurnManager.Instance.turn == 4, Program.FramesPerDayCap));
            Assert.Equal(4, TurnManager.Instance.day);
            for (var i = 0; i < players.Count; i++)
            {
                Assert.True(turns.Count(x => x == players[i]) >= 3, players[i].name + " took no turns");
                Assert.NotEqual(gold[i], GoldOf(players[i]));
            }

            Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
            Assert.Equal("", Errors);
        }
    }
}
