// Stand-in for UnityEngine.JsonUtility (Unity engine): hands on to Newtonsoft.Json with Unity's serializer field rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Writes and reads the fields Unity would: public and [SerializeField] instance fields, not
    /// static, readonly or [NonSerialized] ones, and only of types Unity serializes (primitives,
    /// strings, enums, structs, arrays and List&lt;T&gt;, [Serializable] classes; UnityEngine.Object
    /// references, dictionaries and other classes are skipped). Properties are never written.
    /// Enums are numbers. ISerializationCallbackReceiver hooks run around it.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>Null gives an empty string, as in Unity.</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            // A primitive, string, array or list passed at the top level is written here as plain
            // JSON, unlike Unity, whose JsonUtility supports only objects at the top level.
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        /// <summary>Builds object contracts out of the fields Unity serializes.</summary>
        private class UnityFieldResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                bool plain = objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType.IsArray
                             || IsList(objectType) || Nullable.GetUnderlyingType(objectType) != null
                             || objectType.Namespace?.StartsWith("System") == true;
                if (plain)
                {
                    return base.CreateContract(objectType);
                }
                JsonObjectContract contract = CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            /// <summary>Fields of the base classes first, as Unity orders them.</summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                var properties = new List<JsonProperty>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(field) || properties.Any(p => p.PropertyName == field.Name))
                        {
                            continue;
                        }
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        property.Ignored = false;
                        properties.Add(property);
                    }
                }
                return properties;
            }

            private static bool IsSerialized(FieldInfo field)
            {
                bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                return marked && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializableType(field.FieldType);
            }

            private static bool IsSerializableType(Type type)
            {
                if (type.IsArray)
                {
                    return IsSerializableType(type.GetElementType());
                }
                if (IsList(type))
                {
                    return IsSerializableType(type.GetGenericArguments()[0]);
                }
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract
                    || type.Namespace?.StartsWith("System") == true)
                {
                    return false;
                }
                return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
            }

            private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }
    }
}
