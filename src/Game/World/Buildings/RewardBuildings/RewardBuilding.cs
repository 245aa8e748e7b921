/*
 * A one-time reward site whose rewards come from a RewardsContainer until isEmpty is set; after
 * that, GetRewards returns an empty list and the empty description is shown. OpenBuilding ignores
 * units without a player, units of neutral players and any unit that is not the active one. For AI
 * players it picks the rewards itself, adds them to EntranceUnit and calls RewardsSelected.
 * RewardsSelected plays a pickup sound and marks the site empty. It then either destroys the site
 * after its disappear animation or switches it to the empty animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Players.Units;
using Game.World.Rewards;
using UnityEngine;
using Utils.Extensions;
using Object = UnityEngine.Object;

namespace Game.World.Buildings.RewardBuildings
{
    public class RewardBuilding : Building
    {
        public int prefabId;
        /// <summary>
        /// Number of rewards an AI takes; zero or below means all of them.
        /// </summary>
        public int selectionPoints = -1;

        [SerializeField] private RewardsContainer rewardsContainer;
        [SerializeField] private bool disappearAfterRewardPicked;
        
        public bool isEmpty;
        public AudioClip pickAudioClip;
        public GameObject audioSourcePrefab;

        protected override bool CanSetOwner => false;
        
        protected override void OpenBuilding(Unit unit)
        {
            if (unit.Player == null || unit.Player.playerData.isNeutral)
            {
                return;
            }
            
            if (WorldManager.ActiveUnit == null ||
                unit.gameObject.GetInstanceID() != WorldManager.ActiveUnit.gameObject.GetInstanceID())
            {
                return;
            }

            base.OpenBuilding(unit);

            if (unit.Player.playerData.isAi)
            {
                List<BaseReward> allRewards = GetRewards();
                // Take does not fail when rewardsCount exceeds the list, so selectionPoints 7 with
                // 5 rewards takes all 5.
                int rewardsCount = selectionPoints > 0 ? selectionPoints : allRewards.Count;
                // Ordering by fresh GUIDs shuffles the list, so an AI gets a random subset, for
                // example 2 of 5 when selectionPoints is 2.
                List<BaseReward> rewards = GetRewards().OrderBy(x => Guid.NewGuid()).Take(rewardsCount).ToList();
                    
                foreach (BaseReward reward in rewards)
                {
                    // Rewards go to EntranceUnit from the base class, not to the unit parameter.
                    reward.AddToUnit(EntranceUnit);
                }
                
                RewardsSelected();
            }
        }

        public List<BaseReward> GetRewards()
        {
            return isEmpty
                ? new List<BaseReward>()
                : rewardsContainer.Rewards;
        }   

        public void RewardsSelected()
        {
            PlayPickUpAudio();
            
            if (disappearAfterRewardPicked)
            {
                // Destruction is delayed by the disappear clip length when one is configured,
                // otherwise by one second, leaving time for the animation to play.
                var time = 1f;

                if (buildingData.buildingAnimationsData != null &&
                    buildingData.buildingAnimationsData.disappear != null)
                {
                    time = buildingData.buildingAnimationsData.disappear.length;
                }
                
                Destroy(gameObject, time);
            }
            else
            {
                SetEmptyAnimation(true);
            }

            isEmpty = true;

            if (disappearAfterRewardPicked)
            {
                SetDisappear();
            }
            else
            {
                SetEmptyAnimation(true);
            }
        }

        private void PlayPickUpAudio()
        {
            if (pickAudioClip != null)
            {
                AudioSource pickupAudioSource = null;
                                
                if (audioSourcePrefab != null)
                {
                    pickupAudioSource = Object.Instantiate(audioSourcePrefab).GetComponent<AudioSource>();
                }

                // Falls back to a bare AudioSource object when no prefab is set or the prefab has
                // no AudioSource.
                if (pickupAudioSource == null)
                {
                    var go = new GameObject();
                    pickupAudioSource = go.AddComponent<AudioSource>();
                }

                // The source is placed at the building and destroyed once the clip has had time to
                // finish.
                pickupAudioSource.transform.position = transform.position;
                pickupAudioSource.PlayOneShot(pickAudioClip);
                
                Destroy(pickupAudioSource.gameObject, pickAudioClip.length);
            }
        }

        public override string GetDescription()
        {
            return isEmpty ? buildingData.emptyDescription.Translate() : buildingData.description.Translate();
        }
    }
}
