// Stands in for Unity's engine (UnityEngine), which these machines lack: JsonUtility through Newtonsoft.Json,
// keeping Unity's rules: fields only (public ones, and non-public ones marked [SerializeField]) and the
// ISerializationCallbackReceiver callbacks, nested objects included.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        private sealed class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var type = objectType; type != null; type = type.BaseType)
                {
                    var fields = new List<MemberInfo>();
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Readonly fields are read and written here, since CreateProperty marks
                        // every member writable, and custom field types need no [Serializable];
                        // Unity skips readonly fields and fields of custom types that lack
                        // [Serializable].
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized)
                        {
                            fields.Add(field);
                        }
                    }
                    members.InsertRange(0, fields);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((obj, _) => ((ISerializationCallbackReceiver)obj).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((obj, _) => ((ISerializationCallbackReceiver)obj).OnAfterDeserialize());
                }
                return contract;
            }
        }
    }
}
