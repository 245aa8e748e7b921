/*
 * A Dictionary that Unity can serialize by mirroring its entries into two parallel lists. Before
 * serialization the lists are refilled from the dictionary; after deserialization the dictionary
 * is rebuilt from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils {
    [Serializable]
    public abstract class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {
        [SerializeField, HideInInspector]
        private List<TKey> keyData = new List<TKey>();

        [SerializeField, HideInInspector]
        private List<TValue> valueData = new List<TValue>();

        void ISerializationCallbackReceiver.OnAfterDeserialize() {
            this.Clear();
            // Pairs stop at the end of the shorter list. With duplicate keys the later value
            // overwrites the earlier one, and a null key throws from the indexer.
            for (var i = 0; i < this.keyData.Count && i < this.valueData.Count; i++) {
                this[this.keyData[i]] = this.valueData[i];
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize() {
            // Clearing both lists first keeps index i of keyData paired with index i of valueData.
            this.keyData.Clear();
            this.valueData.Clear();

            foreach (KeyValuePair<TKey, TValue> item in this) {
                this.keyData.Add(item.Key);
                this.valueData.Add(item.Value);
            }
        }
    }
}
