/*
 * Static description of a castle building type: Id, name, type, description, start level and the
 * ordered per-level entries, whose count is MaxLevel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Buildings.Castles.CastleBuildings
{
    public class CastleBuildingData : ScriptableObject, ICastleBuildingData, ICastleBuildingData<CastleBuildingLevelData>
    {
        /// <summary>
        /// Castle.CanBuild and Castle.Build find buildings by this value and take the first match.
        /// </summary>
        public int id;
        [SerializeField]
        protected string buildingName;
        [SerializeField]
        protected CastleBuildingType castleBuildingType;
        
        [SerializeField]
        protected string description;
        [SerializeField]
        protected int startLevel;
        [SerializeField]
        protected List<CastleBuildingLevelData> levelData;

        public int Id
        {
            get => id;
            set => id = value;
        }

        public string BuildingName
        {
            get => buildingName;
            set => buildingName = value;
        }

        public CastleBuildingType CastleBuildingType
        {
            get => castleBuildingType;
            set => castleBuildingType = value;
        }

        public string Description => description;
        public int MaxLevel => GetLevelData().Count;
        public int StartLevel => startLevel;
        
        public List<CastleBuildingLevelData> GetLevelData()
        {
            return GetLevelData<CastleBuildingLevelData>();
        }
        
        /// <summary>
        /// Builds a new list on each call by casting every entry to TLevelData. An entry of another
        /// type makes ToList throw InvalidCastException.
        /// </summary>
        public virtual List<TLevelData> GetLevelData<TLevelData>() where TLevelData : CastleBuildingLevelData
        {
            return levelData.Cast<TLevelData>().ToList();
        }

        /// <summary>
        /// Returns false here; subclasses can override it.
        /// </summary>
        protected virtual bool HideDefaultLevelData()
        {
            return false;
        }
    }
}
