/*
 * Runs one game scene. In Awake it makes sure a neutral player exists, applies the level and
 * difficulty chosen in the menu or stored in a save, drops players the menu disabled, and maps
 * each GameState to the behaviour that handles it. Start sorts the players, then either starts
 * turn zero or begins a delayed save load, initialises lose conditions and points the camera at
 * the human player's holdings. Battles, castle views and game ends change state through
 * SetActiveManager. Win and PlayerLost decide the end of the game from the remaining player list,
 * which FixedUpdate also checks on each physics step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FoW;
using Game.World;
using Game.World.Buildings.Castles;
using Game.World.Cameras;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using SaveSystem;
using SI;
using Steamworks.NET;
using UI.Menu;
using UI.Save;
using UI.WinLoseViews;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public class GameManager : MonoBehaviourSingleton<GameManager>
    {
        public GameSelection.DifficultyType difficultyType;
        public GameSelection.LevelData levelData;
        public bool singlePlayer;
        public List<Player> players;
        public Player neutralPlayer;
        /// <summary>
        /// Seconds LoadGame waits before asking the save menu to load; a further fixed one-second
        /// wait follows the load call.
        /// </summary>
        public float delayLoad = 5f;
        /// <summary>
        /// Fraction of 255 used as the visibility cut-off in IsVisible.
        /// </summary>
        public float minFogStrength = 0.2f;
        public GameState currentGameState;
        /// <summary>
        /// Filled at the end of Awake; GameWon and GameLost both map to the same DefaultManager
        /// instance, which SetActiveManager has to account for.
        /// </summary>
        private Dictionary<GameState, MonoBehaviour> managers;
        /// <summary>
        /// True from the moment a save load is scheduled in Start until LoadGame finishes; read
        /// through IsLoaded.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set by the first Win call with a non-null player; later calls still switch state and
        /// open the win view but skip achievements.
        /// </summary>
        private bool _isWinCounted;
        public Camera CurrentCamera { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            // Taken from the inspector list before disabled players are removed below, so a scene
            // with two player slots stays multiplayer even if the menu disables one.
            singlePlayer = players.Count < 2;
            // Without an assigned neutral player, one is looked up by name or created, and its
            // fraction is forced to Neutral; BaseWorldObject falls back to this player when it has
            // no owner.
            if (neutralPlayer == null)
            {
                var neutral = GameObject.Find("NeutralPlayer");
                if (neutral == null)
                {
                    neutral = new GameObject("NeutralPlayer");
                    neutral.AddComponent<Player>();
                }

                Player neutralPlayerComponent = neutral.GetComponent<Player>();
                neutralPlayerComponent.playerData.fraction = Fraction.Neutral;
                neutralPlayer = neutralPlayerComponent;
            }

            // Menu data is applied only when the scene was entered through the load view with a
            // level chosen; a scene opened directly keeps its inspector values.
            if (LoadSceneView.Instance != null && LoadSceneView.Instance.levelData != null)
            {
                levelData = LoadSceneView.Instance.levelData;
                GameSelection.DifficultyData selectedDifficulty = LoadSceneView.Instance.difficultyData;

                // When continuing a save, the level and difficulty are looked up by the ids stored
                // in the save instead of the menu choice; if the level id is not found, levelData
                // becomes null and the menu's difficulty is kept.
                if (LoadSceneView.Instance.worldSaveData != null)
                {
                    levelData =
                        GameObjectManager.Instance.levelData.FirstOrDefault(x =>
                            x.id == LoadSceneView.Instance.worldSaveData.levelDataId);
                    if (levelData != null)
                    {
                        selectedDifficulty = levelData.difficultyData.FirstOrDefault(x =>
                            x.difficulty == LoadSceneView.Instance.worldSaveData.difficultyType);
                    }
                }

                // The difficulty feeds three places: the neutral player's unit growth modifier,
                // the shared SI settings, and starting resources added to each player still in the
                // list at this point.
                if (selectedDifficulty != null)
                {
                    difficultyType = selectedDifficulty.difficulty;
                    if (neutralPlayer != null)
                    {
                        var unitGrowthPlayerModifier = neutralPlayer.PlayerModifiersContainer.modifiers
                            .OfType<Game.World.Modifiers.Player.UnitGrowthPlayerModifier>().FirstOrDefault();
                        if (unitGrowthPlayerModifier != null)
                        {
                            unitGrowthPlayerModifier.unitGrowthModifierValues =
                                selectedDifficulty.unitGrowthModifierValues;
                        }
                    }

                    var siSharedData = MonoBehaviourSingleton<SiSharedData>.Instance;
                    if (siSharedData != null)
                    {
                        siSharedData.siAddResources = selectedDifficulty.siAddResources;
                        siSharedData.siMultiplyUnits = selectedDifficulty.siMultiplyUnits;
                        siSharedData.siGetUnitsFromCastles = selectedDifficulty.siGetUnitsFromCastles;
                        siSharedData.unitAttackChance = selectedDifficulty.unitAttackChance;
                        siSharedData.unitTurnThresholds = selectedDifficulty.unitTurnThresholds;
                    }

                    List<ResourceValue> resources = selectedDifficulty.resourcesForPlayer;
                    if (resources != null && resources.Any())
                    {
                        foreach (Player player in players)
                        {
                            player.ResourceInventory.Add(resources);
                        }
                    }
                }

                if (LoadSceneView.Instance.players != null)
                {
                    // A count mismatch is only logged; the loop still indexes the menu list by
                    // scene position, pairing scene player i with menu entry i.
                    if (players.Count != LoadSceneView.Instance.players.Count)
                    {
                        Debug.Log("Z menu ilos graczy != ilosc graczy w grze!!!");
                    }

                    // Walks backwards so RemoveAt on a disabled player does not shift the indices
                    // still to visit.
                    for (int i = players.Count - 1; i >= 0; i--)
                    {
                        PlayerData playerData = LoadSceneView.Instance.players[i];
                        // A disabled slot loses its units, hands its castles to the neutral
                        // player, and is destroyed and dropped from the list; other slots are
                        // initialised from their menu data.
                        if (playerData.disabled)
                        {
                            if (players[i].HasUnits)
                            {
                                foreach (Unit unit in players[i].GetUnits(true))
                                {
                                    Destroy(unit.gameObject);
                                }
                            }

                            if (players[i].castles != null)
                            {
                                foreach (Castle castle in players[i].castles)
                                {
                                    castle.SetOwner(neutralPlayer);
                                }
                            }

                            Destroy(players[i].gameObject);
                            players.RemoveAt(i);
                            continue;
                        }

                        players[i].Init(playerData);
                    }
                }

             
            }


            managers = new Dictionary<GameState, MonoBehaviour>
            {
                { GameState.World, WorldManager.Instance },
                { GameState.Battle, Battle.BattleManager.Instance },
                { GameState.Castle, CastleManager.Instance },
                { GameState.GameWon, DefaultManager.Instance },
                { GameState.GameLost, DefaultManager.Instance },
            };
        }

        public bool IsLoaded
        {
            // False while this manager's own load coroutine runs or while SaveManager reports a
            // load in progress.
            get { return !this._isLoading && !SaveManager.Instance.IsLoading(); }
        }

        private void Start()
        {
            // Every scene begins in the World state, also when a save load follows.
            SetActiveManager(GameState.World);

            // Nulls are dropped and humans sorted ahead of computer players, then by order;
            // OrderBy is stable, so ties keep their list order. Index 0 passed to SetPlayer below
            // is therefore the first human when there is one.
            players = players.Where(x => x != null).OrderBy(x => x.playerData.isAi ? 1 : 0).ThenBy(x => x.order)
                .ToList();

            if (LoadSceneView.Instance != null)
            {
                // With save data the first turn is not set here; LoadGame restores the game after
                // its delay, and _isLoading is raised now so IsLoaded reads false at once.
                if (LoadSceneView.Instance.worldSaveData != null)
                {
                    if (SaveMenuView.Instance.showLoad != null)
                    {
                        SaveMenuView.Instance.showLoad.SetActive(true);
                    }

                    _isLoading = true;
                    Timing.RunCoroutine(this.LoadGame());
                }
                else
                {
                    this._isLoading = false;
                    TurnManager.Instance.SetPlayer(0);
                }
            }
            else
            {
                this._isLoading = false;
                TurnManager.Instance.SetPlayer(0);
            }


            // Each lose condition found under a player's hierarchy is initialised after the player
            // list has been sorted and filtered.
            foreach (Player player in this.players)
            {
                Game.World.Players.LoseConditions.LoseCondition[] conditions =
                    player.GetComponentsInChildren<Game.World.Players.LoseConditions.LoseCondition>();
                if (conditions != null)
                {
                    foreach (Game.World.Players.LoseConditions.LoseCondition condition in conditions)
                    {
                        condition.Init();
                    }
                }
            }

            WorldManager.Instance.PlayAudio();

            // A first focus on the human player's first castle, or else the world's active unit;
            // FocusPlayer runs afterwards, so whenever it focuses something, its choice is the
            // last Focus call.
            Player currentPlayer = TurnManager.Instance.GetCurrentPlayerNonAi();
            if (currentPlayer != null)
            {
                Castle castleToFocus = currentPlayer.castles
                    .FirstOrDefault();

                if (castleToFocus != null)
                {
                    castleToFocus.BaseWorldObject.Focus();
                }
                else if (WorldManager.ActiveUnit != null)
                {
                    WorldManager.ActiveUnit.BaseWorldObject.Focus();
                }
            }

            FocusPlayer();
        }

        /// <summary>
        /// Prefers the owned castle with the highest Level, then the player's active unit, then the
        /// hero unit with the highest hero level. Does nothing when every player is a computer.
        /// </summary>
        private void FocusPlayer()
        {
            Player currentPlayer = TurnManager.Instance.GetCurrentPlayerNonAi();
            if (currentPlayer == null) return;
            Castle castleToFocus = currentPlayer.castles.Where(x => x != null).OrderByDescending(x => x.Level)
                .FirstOrDefault();

            if (castleToFocus != null)
            {
                castleToFocus.BaseWorldObject.Focus();
            }
            else
            {
                Unit unitToFocus = currentPlayer.ActiveUnit;
                if (unitToFocus == null)
                {
                    unitToFocus = currentPlayer.GetUnits(true)
                        .Where(x => x != null && x.hero != null).OrderByDescending(x => x.hero.level).FirstOrDefault();
                }

                if (unitToFocus != null)
                {
                    unitToFocus.BaseWorldObject.Focus();
                }
            }
        }

        /// <summary>
        /// MEC coroutine: stops world audio, waits delayLoad seconds, asks the save menu to load
        /// the file named in the save data, waits one second, then polls SaveManager each frame
        /// until the load ends. Afterwards it clears _isLoading, returns to the World state,
        /// refocuses the camera the same way Start does and resumes audio.
        /// </summary>
        private IEnumerator<float> LoadGame()
        {
            _isLoading = true;
            if (WorldManager.Instance != null)
            {
                WorldManager.Instance.StopAudio();
            }

            yield return Timing.WaitForSeconds(delayLoad);
            SaveMenuView.Instance.Load(LoadSceneView.Instance.worldSaveData.fileSaveName);
            yield return Timing.WaitForSeconds(1);
            while (SaveManager.Instance.IsLoading())
            {
                yield return Timing.WaitForOneFrame;
            }

            _isLoading = false;


            SetActiveManager(GameState.World);

            Player currentPlayer = TurnManager.Instance.GetCurrentPlayerNonAi();
            if (currentPlayer != null)
            {
                Castle castleToFocus = currentPlayer.castles
                    .FirstOrDefault();

                if (castleToFocus != null)
                {
                    castleToFocus.BaseWorldObject.Focus();
                }
                else if (WorldManager.ActiveUnit != null)
                {
                    WorldManager.ActiveUnit.BaseWorldObject.Focus();
                }
            }

            if (WorldManager.Instance != null)
            {
                WorldManager.Instance.PlayAudio();
            }

            FocusPlayer();
        }

        /// <summary>
        /// Does nothing when the Battle entry is not a BattleManager. The battle object is
        /// activated if needed before InitBattle, and the state switches to Battle only after the
        /// battle is set up, which disables the world and castle manager components.
        /// </summary>
        public void StartBattle(Unit attackerUnit, Unit defenderUnit, OnBattleEndDelegate battleEnd = null)
        {
            Battle.BattleManager battleManager = managers[GameState.Battle] as Battle.BattleManager;
            if (battleManager == null) return;

            if (!battleManager.gameObject.activeSelf)
            {
                battleManager.gameObject.SetActive(true);
            }

            battleManager.InitBattle(attackerUnit, defenderUnit, battleEnd);
            SetActiveManager(GameState.Battle);
        }

        public void EndBattle()
        {
            Battle.BattleManager battleManager = managers[GameState.Battle] as Battle.BattleManager;
            if (battleManager != null)
            {
                battleManager.AfterBattleEnd();
            }

            // Leaves the Castle state in place; any other current state returns to World.
            if (currentGameState != GameState.Castle)
            {
                SetActiveManager(GameState.World);
            }
        }

        /// <summary>
        /// Enables exactly the manager mapped to gameState and disables the rest. For GameWon or
        /// GameLost both end entries are enabled; without that branch the shared DefaultManager
        /// would be enabled on one key and disabled on the other, and the dictionary's order would
        /// decide the result.
        /// </summary>
        public void SetActiveManager(GameState gameState)
        {
            currentGameState = gameState;

            foreach (KeyValuePair<GameState, MonoBehaviour> kvp in managers)
            {
                if ((kvp.Key == GameState.GameWon || kvp.Key == GameState.GameLost) &&
                    (gameState == GameState.GameWon || gameState == GameState.GameLost))
                {
                    kvp.Value.enabled = true;
                    continue;
                }

                kvp.Value.enabled = kvp.Key == gameState;
            }
        }

        public void LoadScene(string scene)
        {
            SceneManager.LoadScene(scene);
        }

        public void Win()
        {
            // Passes the first human, non-neutral player as the winner; when there is none the
            // argument is null.
            Win(players.FirstOrDefault(x => !x.playerData.isAi && !x.playerData.isNeutral));
        }

        public void Win(Player player)
        {
            // A won game counts once, however often Win is called for it.
            if (player != null && !_isWinCounted)
            {
                _isWinCounted = true;
                // Achievements are reported to Steam only for a player marked valid for them: a
                // win for the player's fraction and completion of the current level id.
                if (player.IsValidForAchievements)
                {
                    SteamAchievementsManager.Instance.WinGame(player.playerData.fraction);
                    SteamAchievementsManager.Instance.CompleteLevel(levelData.id);
                }
            }


            // State and view are set on every call, unlike the achievement block above.
            SetActiveManager(GameState.GameWon);
            WinView.Instance.Open(player.playerData);
        }

        public void PlayerLost(Player player)
        {
            // A player not in the list, for example one already removed by an earlier call, is
            // ignored.
            int index = players.IndexOf(player);
            if (index == -1)
            {
                return;
            }

            player.gameObject.SetActive(false);
            players.RemoveAt(index);

            // Exactly one non-neutral player left. Example: human A and computer B; A loses, only
            // B remains, every remaining player is AI or neutral, so the game moves to GameWon and
            // the lost view opens for A with playerWin true. A human survivor ends the game only
            // through Win when the level sets endGameIfOtherPlayersLost.
            if (players.Count(x => !x.playerData.isNeutral) == 1)
            {
                bool playerWin = players.All(x => x == null || x.playerData.isAi || x.playerData.isNeutral);
                if (playerWin)
                {
                    SetActiveManager(GameState.GameWon);
                    LostView.Instance.Open(player.playerData, playerWin);

                    return;
                }

                if (levelData.endGameIfOtherPlayersLost)
                {
                    Player otherPlayer = players.FirstOrDefault(x => !x.playerData.isNeutral);
                    Win(otherPlayer);
                    return;
                }
            }
            else
            {
                // The turn manager receives the index the player had before removal. Example:
                // humans A and B and computer C; B loses, two non-neutral players remain,
                // TurnManager.PlayerLost(1) runs, playerWin is false because A is human, and the
                // lost view opens for B with false.
                TurnManager.Instance.PlayerLost(index);
                bool playerWin = players.All(x => x != null && (x.playerData.isNeutral || x.playerData.isAi));
                if (playerWin)
                {
                    SetActiveManager(GameState.GameWon);
                }

                LostView.Instance.Open(player.playerData, playerWin);
            }
        }

        private void FixedUpdate()
        {
            // Runs every physics step, so Win is called again on each step while one non-neutral
            // player is left; it keeps the end state (a battle's end sets World) and counts the win once.
            if (levelData.endGameIfOtherPlayersLost)
            {
                // Skipped when Awake found fewer than two players in the scene list.
                if (!singlePlayer)
                {
                    if (players.Count(x => !x.playerData.isNeutral) == 1)
                    {
                        Player otherPlayer = players.FirstOrDefault(x => !x.playerData.isNeutral);
                        Win(otherPlayer);
                    }
                }
            }
        }

        public bool IsVisible(Vector3 position)
        {
            // Uses the team set on the world's legacy fog-of-war component.
            return IsVisible(position, WorldManager.Instance.FogOfWarLegacy.team);
        }

        public bool IsVisible(Vector3 position, int currentTeam)
        {
            // An unknown team counts as not visible.
            FogOfWarTeam team = FogOfWarTeam.GetTeam(currentTeam);
            if (team == null)
            {
                return false;
            }

            float fogValue = team.GetFogValue(position);
            // With the default 0.2 the cut-off is 51, so a fog value of 50 counts as visible and
            // 51 does not.
            return fogValue < minFogStrength * 255;
        }

        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
