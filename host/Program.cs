using System;
using System.IO;
using System.Linq;
using Game;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The start: does the Unity player's part. Loads the World scene and runs the player loop frame
    /// by frame until DAYS days have passed or the game is won or lost, printing one line a day.
    /// Usage: <c>dotnet run --project host -- DAYS</c>.
    /// </summary>
    public static class Program
    {
        /// <summary>Frames one day may take before the run counts as stalled.</summary>
        public const int FramesPerDayCap = 5000;

        public static int Main(string[] args)
        {
            int days = 5;
            if (args.Length > 0 && (!int.TryParse(args[0], out days) || days < 1))
            {
                Console.Error.WriteLine("usage: dotnet run --project host -- DAYS (a whole number above 0)");
                return 64;
            }

            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hexgame-host");
            Directory.CreateDirectory(Application.persistentDataPath);
            return Run(days, Console.WriteLine) ? 0 : 1;
        }

        /// <summary>
        /// Loads the World scene and runs frames until <paramref name="days"/> days have passed or
        /// the game ends; reports one line per day. False when a day took more than
        /// <see cref="FramesPerDayCap"/> frames.
        /// </summary>
        public static bool Run(int days, Action<string> report)
        {
            SceneManager.RegisterScene(WorldScene.Name, WorldScene.Build);
            SceneManager.LoadScene(WorldScene.Name);
            WorldScene.AddDwellings();
            int lastTurn = 1;
            int frames = 0;
            while (lastTurn - 1 < days)
            {
                EngineLoop.RunFrame();
                frames++;
                GameState state = GameManager.Instance.currentGameState;
                if (state == GameState.GameWon || state == GameState.GameLost)
                {
                    report(DayLine() + " | game " + (state == GameState.GameWon ? "won" : "lost"));
                    return true;
                }

                if (TurnManager.Instance.turn > lastTurn)
                {
                    lastTurn = TurnManager.Instance.turn;
                    frames = 0;
                    report(DayLine());
                }
                else if (frames > FramesPerDayCap)
                {
                    report($"stalled: day {TurnManager.Instance.day} did not end within {FramesPerDayCap} frames");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Days passed and the new date, then per player its resources, heroes (map position, army
        /// size) and castles.
        /// </summary>
        public static string DayLine()
        {
            TurnManager turns = TurnManager.Instance;
            string line = $"After day {turns.turn - 1}: day {turns.day}, week {turns.week}, month {turns.month}";
            foreach (Player player in GameManager.Instance.players.Where(x => x != null))
            {
                string resources = string.Join(", ", player.ResourceInventory.resourceValues
                    .Select(x => $"{x.resourceData.resourceName} {x.value}"));
                string heroes = string.Join(", ", player.GetUnits().Select(Describe));
                string castles = string.Join(", ", player.castles.Where(x => x != null).Select(x => x.buildingName));
                line += $" | {player.playerData.name}: {resources}; heroes: {heroes}; castles: {castles}";
            }

            return line;
        }

        private static string Describe(Unit unit)
        {
            Vector3 position = unit.transform.position;
            int army = unit.creatures.Where(x => x != null).Sum(x => x.count);
            string name = unit.hero != null && unit.hero.heroData != null ? unit.hero.heroData.heroName : unit.name;
            return $"{name} at ({position.x:0.#}, {position.y:0.#}) army {army}";
        }
    }
}
