/*
 * Runs a castle on the world map. It owns CastleBuilding instances created from its CastleData and
 * keeps itself in its owner's castle list as ownership changes. A flag allows one build per day:
 * CastleBuilding.Build checks it and calls BuildingBuilt to clear it, and the TurnManager day-end
 * event sets it again. Start also draws a castle name not yet taken in WorldManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameManagers;
using Game.World.Players;
using UnityEngine;

namespace Game.World.Buildings.Castles
{
    public class Castle : Building
    {
        /// <summary>
        /// Daily build permit. BuildingBuilt clears it and the day-end handler sets it; Start sets
        /// it only for castles that were not loaded. NonSerialized keeps it out of Unity
        /// serialization.
        /// </summary>
        [NonSerialized]
        public bool canBuildingBuild;
        [HideInInspector]
        public CastleBuilding lastBuildingBuild;

        public CastleData CastleData => buildingData as CastleData;
        
        public event Action OnCastleDestroy;

        protected override void Awake()
        {
            base.Awake();
            BaseWorldObject.ownerChanged.AddListener(CastleOwnerChanged);
        }

        /// <summary>
        /// Runs each building's Destroy hook and drops the castle from its owner's list. It then
        /// raises OnCastleDestroy while the object still exists, and only after that destroys the
        /// GameObject.
        /// </summary>
        public void Destroy()
        {
            foreach (var building in castleBuildings)
            {
                building.Destroy();
            }
            
            if (owner != default && owner.castles != default)
            {
                owner.RemoveCastle(this);
            }
            
            OnCastleDestroy?.Invoke();
            DestroyImmediate(gameObject);
        }


        /// <summary>
        /// Listener added in Awake. It moves the castle from the old owner's list to the new one,
        /// skipping whichever side is null.
        /// </summary>
        private void CastleOwnerChanged(Player oldOwner, Player newOwner)
        {
            if (oldOwner != default)
            {
                oldOwner.RemoveCastle(this);
            }
            
            if (newOwner != default)
            {
                newOwner.AddCastle(this);
            }
        }
        
        [HideInInspector]
        public List<CastleBuilding> castleBuildings = new();

        public bool CanBuildBuilding()
        {
            return canBuildingBuild;
        }

        public void BuildingBuilt(CastleBuilding castleBuilding)
        {
            canBuildingBuild = false;
            lastBuildingBuild = castleBuilding;
        }

        /// <summary>
        /// Looks up the building whose data Id matches and needs both that building's own check and
        /// the castle's daily permit. A missing building gives false.
        /// </summary>
        public bool CanBuild(CastleBuildingData castleBuildingData)
        {
            var building = castleBuildings.FirstOrDefault(x => x != null && x.GetCastleBuildingData().Id == castleBuildingData.Id);
            if (building == null)
                return false;
            return building.CanBuild() && CanBuildBuilding();
        }

        /// <summary>
        /// CastleBuilding.Build repeats these checks itself, so calling this while CanBuild is
        /// false does nothing.
        /// </summary>
        public void Build(CastleBuildingData castleBuildingData)
        {
            var building = castleBuildings.FirstOrDefault(x => x != null && x.GetCastleBuildingData().Id == castleBuildingData.Id);
            if (building == null)
                return;
            building.Build();
        }

        protected override bool CanSetOwner => true;

        protected override void Start()
        {
            base.Start();
            // The permit is set here only for a castle that was not loaded; otherwise the next day
            // end sets it.
            if (!loaded)
            {
                canBuildingBuild = true;
            }
        
            if (owner != default)
            {
                owner.AddCastle(this);
            }
        
            var castleData = buildingData as CastleData;
            // Ordering by fresh Guids shuffles the untaken names, and the pick is added to the
            // taken list so later draws skip it. For example, names A, B and C with B taken yield
            // A or C. With a null list or every name taken, buildingName keeps its current value.
            if (castleData.castleNames != null && castleData.castleNames.Except(MonoBehaviourSingleton<WorldManager>.Instance.castleNamesTaken).Any())
            {
                buildingName = castleData.castleNames.Except(MonoBehaviourSingleton<WorldManager>.Instance.castleNamesTaken)
                    .OrderBy(x => Guid.NewGuid()).FirstOrDefault();
                MonoBehaviourSingleton<WorldManager>.Instance.castleNamesTaken.Add(buildingName);
            }

            // A null list is built from data. A castle that was not loaded gets fresh instances at
            // each StartLevel, while a loaded castle keeps its saved buildings and levels.
            if (castleBuildings == null)
            {
                castleBuildings = new List<CastleBuilding>();
                foreach (var building in castleData.buildings)
                {
                    castleBuildings.Add(CastleBuilding.Create(this, building));
                }
            }
            else if(!loaded)
            {
                foreach (var building in castleBuildings)
                {
                    // This resolves to UnityEngine.Object.Destroy on the ScriptableObject, not to
                    // this class's parameterless Destroy, so the buildings' own Destroy hooks do
                    // not run.
                    Destroy(building);
                }
                castleBuildings = new List<CastleBuilding>();
                foreach (var building in castleData.buildings)
                {
                    castleBuildings.Add(CastleBuilding.Create(this, building));
                }
            }

            MonoBehaviourSingleton<TurnManager>.Instance.OnDayEnd += InstanceOnOnDayEnd;
            instanceAudioMixer.SetAudioSource(MonoBehaviourSingleton<CastleManager>.Instance.castleCamera
                .GetComponent<AudioSource>());
        }

        /// <summary>
        /// Replaces the data, name and buildings, and updates the sprite, animations and music when
        /// those components exist. A later Start on a castle that was not loaded rebuilds the
        /// buildings again from buildingData.
        /// </summary>
        public void Init(CastleData castleData)
        {
            buildingData = castleData;
            buildingName = castleData.buildingName;
            
            if (castleBuildings != null)
            {
                foreach (var building in castleBuildings)
                {
                    Destroy(building);
                }
            }

            castleBuildings = new List<CastleBuilding>();
            foreach (var building in castleData.buildings)
            {
                castleBuildings.Add(CastleBuilding.Create(this, building));
            }

            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != default)
            {
                spriteRenderer.sprite = castleData.icon;
            }

            SetAnimations();

            if (instanceAudioMixer != default)
            {
                instanceAudioMixer.Init(buildingData.musicQueues, buildingData.delayBetweenTracks);
            }
        }

        private void InstanceOnOnDayEnd()
        {
            canBuildingBuild = true;
        }

        /// <summary>
        /// Sum of all building levels; for example, levels 1, 2 and 0 give 3.
        /// </summary>
        public int Level => castleBuildings.Sum(x => x.GetLevel());

        public List<CastleBuilding> GetBuildings()
        {
            return castleBuildings;
        }

        /// <summary>
        /// minLevel 1 skips buildings still at level 0; pass 0 to include them, as Requirements
        /// does.
        /// </summary>
        public CastleBuilding GetBuilding(CastleBuildingType castleBuildingType, int minLevel = 1)
        {
            return castleBuildings.FirstOrDefault(x => x.GetLevel() >= minLevel && x.castleBuildingType == castleBuildingType);
        }
        
        /// <summary>
        /// Matches the exact runtime type, so subclasses of T are not returned.
        /// </summary>
        public List<T> GetBuildingsByType<T>(int minLevel = 1) where T : CastleBuilding
        {
            return castleBuildings.Where(x => x.GetLevel() >= minLevel && x.GetType() == typeof(T))
                .Select(x => x as T).ToList();
        }

        public T GetBuildingByType<T>(int minLevel = 1) where T : CastleBuilding
        {
            return castleBuildings.FirstOrDefault(x => x.GetLevel() >= minLevel && x.GetType() == typeof(T)) as T;
        }
        
        /// <summary>
        /// Takes the first building of that type at or above minLevel and only then casts it. It
        /// returns null if that building is not a T, even when a later one is.
        /// </summary>
        public T GetBuildingByBuildingType<T>(CastleBuildingType castleBuildingType, int minLevel = 1) where T : CastleBuilding
        {
            return castleBuildings.FirstOrDefault(x => x.GetCastleBuildingData().CastleBuildingType == castleBuildingType && x.GetLevel() >= minLevel) as T;
        }

        public T GetBuildingByBuildingTypeIgnoreLevel<T>(CastleBuildingType castleBuildingType) where T : CastleBuilding
        {
            return castleBuildings.FirstOrDefault(x => x.GetCastleBuildingData().CastleBuildingType == castleBuildingType) as T;
        }
    }
}
