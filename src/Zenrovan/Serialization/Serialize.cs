/*
 * Saves whole object graphs in PlayerPrefs as text: every field, public and private, with the
 * type names kept, so a loaded value has its original types. Objects are made without running
 * their constructors, as the binary formatter did, so classes without a parameterless
 * constructor load too.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Zenrovan.Serialization {
    public static class Serialize {
        private class FieldResolver : DefaultContractResolver {
            protected override JsonObjectContract CreateObjectContract(Type objectType) {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if(!objectType.IsValueType && !objectType.IsAbstract) {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType) {
                var members = new System.Collections.Generic.List<MemberInfo>();
                for(Type type = objectType; type != null && type != typeof(object); type = type.BaseType) {
                    foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if(!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType)) {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.DeclaringType.Name + "." + member.Name;
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
            ContractResolver = new FieldResolver(),
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
        };

        /// <summary>
        /// Stores the value in PlayerPrefs under the key and saves
        /// </summary>
        public static void Save(string key, object value) {
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value, settings));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The value stored under the key, or the default when there is none
        /// </summary>
        public static object Load(string key, object defaultValue = null) {
            if(!PlayerPrefs.HasKey(key)) {
                return defaultValue;
            }
            return JsonConvert.DeserializeObject(PlayerPrefs.GetString(key), settings);
        }
    }
}
