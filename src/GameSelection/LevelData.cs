/*
 * Asset describing one playable level: display text and icon, scene name, difficulty, players, win
 * and lose conditions, factions, colours, resources, artifacts and map size.
 */
using System.Collections.Generic;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Modifiers.Player;
using Game.World.Players;
using SI;
using UnityEngine;

namespace GameSelection
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "LevelData/LevelData", order = 1)]
    public class LevelData : ScriptableObject
    {
        /// <summary>
        /// Campaign matches levels and saved progress by this number through FirstOrDefault, so
        /// with duplicate ids only the first match is acted on.
        /// </summary>
        public int id;
        public Sprite icon;
        public string title;
        public string description;
        public string sceneName;
        public DifficultyType difficultyType;
        public List<DifficultyData> difficultyData;

        public List<PlayerData> playerData;

        public List<WinLoseInfo> winConditions;
        public List<WinLoseInfo> loseConditions;
        public List<FactionData> factions;
        public List<ColorInfo> colors;
        public List<ResourceValue> resources;
        public List<ArtifactData> artifacts;

        public MapSize mapSize;

        /// <summary>
        /// Hidden from the inspector and initialised empty.
        /// </summary>
        [HideInInspector] public List<ColorInfo> takenColors = new();
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool endGameIfOtherPlayersLost = true;
    }
}
