using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The start (host/): the World scene runs on its own with two computer players.
    /// </summary>
    public class WorldSceneTests : EngineTest
    {
        [Fact]
        public void WorldScene_ComputerPlayersPlayDays()
        {
            TextWriter console = Console.Error;
            var errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
                SceneManager.LoadScene(WorldScene.Name);
                List<Player> players = GameManager.Instance.players.ToList();
                List<Vector3> start = players.Select(x => x.GetUnits().Single().transform.position).ToList();
                List<float> gold = players.Select(Gold).ToList();
                var turns = new List<Player>();
                TurnManager.Instance.OnPlayerChanged += turns.Add;

                for (var frame = 0; TurnManager.Instance.turn < 4 && frame < 3 * Program.FramesPerDayCap; frame++)
                {
                    EngineLoop.RunFrame();
                }

                Assert.Equal(4, TurnManager.Instance.turn);
                Assert.Equal(4, TurnManager.Instance.day);
                for (var i = 0; i < players.Count; i++)
                {
                    Assert.True(turns.Count(x => x == players[i]) >= 3, players[i].name + " took no turns");
                    Assert.NotEqual(start[i], players[i].GetUnits().Single().transform.position);
                    Assert.NotEqual(gold[i], Gold(players[i]));
                }

                Assert.Equal(GameState.World, GameManager.Instance.currentGameState);
                Assert.Equal("", errors.ToString());
            }
            finally
            {
                Console.SetError(console);
            }
        }

        private static float Gold(Player player)
        {
            return player.ResourceInventory[ResourceType.Gold]?.value ?? 0f;
        }
    }
}
