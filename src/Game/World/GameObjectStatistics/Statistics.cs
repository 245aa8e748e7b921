/*
 * Holds a list of typed float values, each keyed by the statisticsType of its StatisticsData, and
 * offers lookup, copying and bulk set, add and subtract operations. Every lookup takes the first
 * entry whose type matches, so a later duplicate of a type is never reached. Set on a single value
 * appends a missing type, while Add and Remove append one only when addNewStatisticsType is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

namespace Game.World.GameObjectStatistics
{
    [Serializable]
    public class Statistics : IEnumerable<StatisticsValue>, IEnumerable
    {
        public int Count => values?.Count ?? 0;
        [SerializeField] public List<StatisticsValue> values = new List<StatisticsValue>();
        /// <summary>
        /// When false, Add and Remove ignore any value whose type is not already in the list.
        /// </summary>
        [SerializeField] [DefaultValue(false)] [Tooltip("If statistics type not exist on add or remove add one?")]
        private bool addNewStatisticsType;

        /// <summary>
        /// Returns 0 both for a missing type and for a type stored as 0, so callers cannot tell
        /// these apart.
        /// </summary>
        public float TryGetValue(StatisticsType statisticsType)
        {
            return values.FirstOrDefault(x => x.statisticsData.statisticsType == statisticsType)?.value ?? 0f;
        }

        public Statistics()
        {
        }
        
        public Statistics(bool addNewStatisticsType)
        {
            this.addNewStatisticsType = addNewStatisticsType;
        }

        /// <summary>
        /// The getter yields null for a missing type. The setter copies only the value into an
        /// existing entry, or else appends a copy of the given value.
        /// </summary>
        public StatisticsValue this[StatisticsType statisticsType]
        {
            get => values?.FirstOrDefault(x => (x.statisticsData != null) && x.statisticsData.statisticsType == statisticsType);
            set => Set(statisticsType, value);
        }

        /// <summary>
        /// Each entry is copied into a new StatisticsValue that shares the same StatisticsData, so
        /// changing a copied value leaves this instance untouched. The copy is built with the
        /// parameterless constructor, so its addNewStatisticsType is false.
        /// </summary>
        public Statistics Copy()
        {
            var copiedStatistics = new Statistics();
            foreach (var statisticsValue in values)
            {
                copiedStatistics.values.Add(new StatisticsValue {value = statisticsValue.value, statisticsData = statisticsValue.statisticsData});
            }
            return copiedStatistics;
        }

        /// <summary>
        /// Appends copies without merging by type. If a type is already present, lookups keep
        /// returning the earlier entry.
        /// </summary>
        public void Init(Statistics statisticsToAdd)
        {
            foreach (var statisticsValue in statisticsToAdd.values)
            {
                values.Add(new StatisticsValue(statisticsValue));
            }
        }

        public void Set(Statistics statisticsToAdd)
        {
            foreach (var statToSet in statisticsToAdd.values)
            {
                Set(statToSet.statisticsData.statisticsType, statToSet);
            }
        }

        /// <summary>
        /// Only overwrites types that are already present. Dictionary keys with no matching entry
        /// are ignored.
        /// </summary>
        public void Set(Dictionary<StatisticsType, float> statisticsToSet)
        {
            foreach (var statToSet in statisticsToSet)
            {
                var setValue = values.FirstOrDefault(x => x.statisticsData.statisticsType == statToSet.Key);
                if (setValue != null)
                {
                    setValue.value = statToSet.Value;
                }
            }
        }

        /// <summary>
        /// Unlike Add and Remove, this appends a copy for a missing type regardless of
        /// addNewStatisticsType.
        /// </summary>
        public void Set(StatisticsType statisticsType, StatisticsValue statisticsValue)
        {
            var stat = values.FirstOrDefault(x => x.statisticsData.statisticsType == statisticsType);
            if (stat != null)
            {
                stat.value = statisticsValue.value;
            }
            else
            {
                values.Add(new StatisticsValue(statisticsValue));
            }
        }

        public void Add(Statistics statisticsToAdd)
        {
            if (statisticsToAdd == null || statisticsToAdd.values.Count == 0)
            {
                return;
            }

            foreach (var statToAdd in statisticsToAdd.values)
            {
                Add(statToAdd);
            }
        }

        /// <summary>
        /// Sums into the matching entry: a stored 5 plus an added 3 gives 8.
        /// </summary>
        public void Add(StatisticsValue statisticsValue)
        {
            var stat = values.FirstOrDefault(x => x.statisticsData.statisticsType == statisticsValue.statisticsData.statisticsType);
            if (stat != null)
            {
                stat.value += statisticsValue.value;
            }
            else
            {
                if (addNewStatisticsType)
                {
                    values.Add(new StatisticsValue(statisticsValue));
                }
            }
        }

        public void Remove(Statistics statisticsToRemove)
        {
            foreach (var statToRemove in statisticsToRemove.values)
            {
                Remove(statToRemove);
            }
        }

        /// <summary>
        /// Subtracts from the matching entry. For a missing type with addNewStatisticsType set, it
        /// appends the negated value, so removing 2 leaves an entry of -2.
        /// </summary>
        public void Remove(StatisticsValue statisticsValue)
        {
            var stat = values.FirstOrDefault(x => x.statisticsData.statisticsType == statisticsValue.statisticsData.statisticsType);
            if (stat != null)
            {
                stat.value -= statisticsValue.value;
            }
            else
            {
                if (addNewStatisticsType)
                {
                    values.Add(new StatisticsValue(-statisticsValue.value, statisticsValue.statisticsData));
                }
            }
        }
        
        /// <summary>
        /// Enumerates the backing list directly, so changing the list during enumeration
        /// invalidates the enumerator.
        /// </summary>
        public IEnumerator<StatisticsValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
