/*
 * Defines units as assets. UnitData is a ScriptableObject holding a unit's id, name, prefab,
 * icons, hero data, fraction, animation and audio clips, cost, skill tree, movement points, taunt
 * messages, fade-out sprite, starting creatures and starting artifacts. UnitAnimationsData holds
 * one move clip and one idle clip for each of eight compass directions. UnitAudioData holds the
 * clip played while moving. These containers are serializable, so their fields are edited inline
 * on the asset.
 */
using System;
using System.Collections.Generic;
using Game.World.Items.Resources;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.Inventories.Artifacts;
using Game.World.Players.Units.UnitSkills;
using TauntMessages;
using UnityEngine;

namespace Game.World.Players.Units
{
    [Serializable]
    public class UnitAnimationsData
    {
        public AnimationClip moveNorthClip;
        public AnimationClip moveNorthEastClip;
        public AnimationClip moveEastClip;
        public AnimationClip moveSouthEastClip;
        public AnimationClip moveSouthClip;
        public AnimationClip moveSouthWestClip;
        public AnimationClip moveWestClip;
        public AnimationClip moveNorthWestClip;
        public AnimationClip idleNorthClip;
        public AnimationClip idleNorthEastClip;
        public AnimationClip idleEastClip;
        public AnimationClip idleSouthEastClip;
        public AnimationClip idleSouthClip;
        public AnimationClip idleSouthWestClip;
        public AnimationClip idleWestClip;
        public AnimationClip idleNorthWestClip;
    }

    [Serializable]
    public class UnitAudioData
    {
        public AudioClip moveClip;
    }

    public class UnitData : ScriptableObject
    {
        public int                         id;
        public string                      unitName;
        public Unit                        prefab;
        public UnitIcons                   icons;
        public HeroData                    hero;
        public Fraction                    fraction;
        public UnitAnimationsData          animations;
        public UnitAudioData               audio;
        public ResourceContainer           cost;
        public UnitSkillContainer          skillTree;
        public float                       movementPoints;
        public TauntMessageCollection      tauntMessageCollection;
        public Sprite                      fadeOutSprite;
        /// <summary>
        /// Reads and writes the sprite stored in icons, so icons must be non-null or the access
        /// throws NullReferenceException.
        /// </summary>
        public Sprite icon { get => icons.icon; set => icons.icon = value; }

        public void SetNameFromBase()
        {
            name = name;
        }
        /// <summary>
        /// Starts with seven slots for the unit's starting creatures.
        /// </summary>
        public CreatureCount[]          creatures         = new CreatureCount[7];
        public List<InventorySlot>      startingArtifacts = new List<InventorySlot>();
    }
}
