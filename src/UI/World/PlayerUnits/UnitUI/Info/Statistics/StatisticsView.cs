/*
 * Builds one value view for each displayed statistic of a unit. Init removes the earlier views,
 * then walks the statistics in order and instantiates the prefab under targetTransform for each
 * one that passes the type filter. A damage statistic is paired with the first damage-range value
 * found anywhere in the same collection, so it shows as a span.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.World.GameObjectStatistics;

namespace UI.World.PlayerUnits.UnitUI.Info.Statistics {
    public class StatisticsView : MonoBehaviour{
        
        Game.World.GameObjectStatistics.Statistics _statistics;
        /// <summary>
        /// Views created by the last Init; Clear creates the list, so it is never null once Init
        /// has started.
        /// </summary>
        List<StatisticsValueView> _statisticsValueViews;
        [SerializeField]
        StatisticsValueView prefab;
        [SerializeField]
        RectTransform targetTransform;
        [SerializeField]
        List<StatisticsType> statisticsTypesToDisplay;
            
        void Awake() {
            // Falls back to this object's own RectTransform when no target is set.
            if (targetTransform == null) {
                targetTransform = GetComponent<RectTransform>();
            }
        }

        public void Init(Game.World.GameObjectStatistics.Statistics statistics) {
            Clear();
            
            // Checked again here so that Init still has a parent even if Awake has not run yet.
            if (targetTransform == null) {
                targetTransform = GetComponent<RectTransform>();
            }
            
            _statistics = statistics;
            foreach (var statisticsValue in statistics) {
                if (CanDisplay(statisticsValue)) {
                    var obj = Instantiate(prefab, targetTransform);
                    
                    
                    switch (statisticsValue.statisticsData.statisticsType) {
                        case StatisticsType.Damage:
                            // If several DamageRange values exist, only the first is used.
                            StatisticsValue damageRange = statistics.FirstOrDefault(x => x.statisticsData.statisticsType == StatisticsType.DamageRange);

                            if (damageRange == null) {
                                obj.Init(statisticsValue);
                            }
                            else {
                                obj.InitDamage(statisticsValue, damageRange);
                            }
                            break;
                        default:
                            obj.Init(statisticsValue);
                            break;
                    }
                    
                    _statisticsValueViews.Add(obj);
                }
            }
        }

        /// <summary>
        /// Destroys the game objects of the earlier views and starts a fresh list.
        /// </summary>
        void Clear() {
            if (_statisticsValueViews != null) {
                foreach (var obj in _statisticsValueViews) {
                    Destroy(obj.gameObject);
                }
            }
            _statisticsValueViews = new List<StatisticsValueView>();
        }

        bool CanDisplay(StatisticsValue statisticsValue) {
            // A null value, or one with no data, is never shown; a null or empty type list shows
            // every type.
            return statisticsValue?.statisticsData != null && (
                statisticsTypesToDisplay == null || 
                !statisticsTypesToDisplay.Any() ||
                statisticsTypesToDisplay.Contains(statisticsValue.statisticsData.statisticsType)
            );
        }
        
    }
}
