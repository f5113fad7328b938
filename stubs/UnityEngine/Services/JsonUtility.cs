// Stand-in for Unity's JsonUtility and ISerializationCallbackReceiver (Unity's engine is not available here): Unity's JSON rules, backed by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>Lets a type prepare its fields before Unity serializes it and rebuild its state after Unity deserialized it.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>Unity's JsonUtility: reads and writes exactly the fields Unity serializes (SerializationRules), no properties;
    /// Unity's structs as objects of their fields ({"x":..,"y":..}); enums as numbers; null strings as "" and null arrays and
    /// lists as []. References to UnityEngine.Object are written as null and left as they are on read. The
    /// ISerializationCallbackReceiver calls run before writing and after reading, on nested objects too.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (!UnityContractResolver.IsObjectType(obj.GetType())) return "{}";
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(Settings(false)).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (!UnityContractResolver.IsObjectType(type)) throw new ArgumentException("JSON must represent an object type.");
            if (string.IsNullOrWhiteSpace(json)) return null;
            object target = UnityContractResolver.NewInstance(type);
            Populate(json, target, null);
            return target;
        }

        /// <summary>Reads the JSON onto an existing object (also a MonoBehaviour or ScriptableObject); fields not in the JSON keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            Populate(json, objectToOverwrite, null);
        }

        /// <summary>Populates the target; with a resolver, a string in a field of a UnityEngine.Object type (or an array or list
        /// of them) is passed to it as a path (used by Resources to load assets that reference assets).</summary>
        internal static void Populate(string json, object target, Func<string, Type, Object> resolveReference)
        {
            Func<string, Type, Object> outer = ObjectReferenceConverter.Resolve;
            ObjectReferenceConverter.Resolve = resolveReference;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    JsonSerializer.Create(Settings(true)).Populate(reader, target);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            finally
            {
                ObjectReferenceConverter.Resolve = outer;
            }
        }

        private static JsonSerializerSettings Settings(bool reading) => new JsonSerializerSettings
        {
            ContractResolver = UnityContractResolver.Instance,
            // A null in the JSON leaves the field as it is.
            NullValueHandling = reading ? NullValueHandling.Ignore : NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Culture = CultureInfo.InvariantCulture,
        };
    }

    /// <summary>Newtonsoft contracts following Unity's serializer.</summary>
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        public static readonly UnityContractResolver Instance = new UnityContractResolver();

        /// <summary>Whether Unity writes the type as a JSON object of its fields.</summary>
        public static bool IsObjectType(Type type) =>
            !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type.IsArray || IsList(type)
              || type.IsInterface || type.IsPointer || typeof(Delegate).IsAssignableFrom(type) || Nullable.GetUnderlyingType(type) != null);

        public static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        public static Type ElementType(Type type) => type.IsArray ? type.GetElementType() : IsList(type) ? type.GetGenericArguments()[0] : null;

        public static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        protected override JsonContract CreateContract(Type objectType) =>
            IsObjectType(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = new JsonObjectContract(objectType);
            if (!objectType.IsAbstract) contract.DefaultCreator = () => NewInstance(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            foreach (FieldInfo field in Fields(objectType))
            {
                AddProperty(contract, field, field.Name, true);
                foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes<FormerlySerializedAsAttribute>(true))
                    AddProperty(contract, field, former.oldName, false);
            }
            return contract;
        }

        // Unity's order: base class fields first; a name is taken by the most derived field.
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            FieldInfo[] fields = SerializationRules.SerializedFields(type);
            var names = new HashSet<string>();
            return fields.Where(f => names.Add(f.Name)).OrderBy(f => Depth(f.DeclaringType)).ToList();
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (Type t = type.BaseType; t != null; t = t.BaseType) depth++;
            return depth;
        }

        private static void AddProperty(JsonObjectContract contract, FieldInfo field, string name, bool write)
        {
            if (contract.Properties.GetProperty(name, StringComparison.Ordinal) != null) return;
            Type type = field.FieldType;
            Type element = ElementType(type);
            bool reference = typeof(Object).IsAssignableFrom(type) || (element != null && typeof(Object).IsAssignableFrom(element));
            var property = new JsonProperty
            {
                PropertyName = name,
                UnderlyingName = field.Name,
                PropertyType = type,
                DeclaringType = field.DeclaringType,
                ValueProvider = new FieldValueProvider(field),
                Readable = true,
                Writable = true,
                Converter = reference ? ObjectReferenceConverter.Instance : null,
                // Unity replaces arrays and lists; nested objects are read onto the existing ones.
                ObjectCreationHandling = element != null && !reference ? ObjectCreationHandling.Replace : (ObjectCreationHandling?)null,
            };
            if (!write) property.ShouldSerialize = _ => false;
            contract.Properties.Add(property);
        }

        private sealed class FieldValueProvider : IValueProvider
        {
            private readonly FieldInfo field;
            public FieldValueProvider(FieldInfo field) { this.field = field; }

            public void SetValue(object target, object value) => field.SetValue(target, value);

            public object GetValue(object target)
            {
                object value = field.GetValue(target);
                if (value != null) return value;
                Type type = field.FieldType;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type)) return Activator.CreateInstance(type);
                return null;
            }
        }
    }

    /// <summary>Writes references to UnityEngine.Object as null (arrays and lists of them as arrays of nulls); on read keeps the
    /// field's value, unless a resolver is given (Resources), which turns path strings into loaded assets.</summary>
    internal sealed class ObjectReferenceConverter : JsonConverter
    {
        public static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();

        /// <summary>The resolver of the Populate call running on this thread (null: references are left as they are).</summary>
        [ThreadStatic] internal static Func<string, Type, Object> Resolve;

        public override bool CanConvert(Type objectType) => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is IList list && !(value is Object))
            {
                writer.WriteStartArray();
                for (int i = 0; i < list.Count; i++) writer.WriteNull();
                writer.WriteEndArray();
            }
            else writer.WriteNull();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Func<string, Type, Object> resolve = Resolve;
            Type element = UnityContractResolver.ElementType(objectType);
            if (resolve != null && element == null && reader.TokenType == JsonToken.String)
                return resolve((string)reader.Value, objectType);
            if (resolve != null && element != null && reader.TokenType == JsonToken.StartArray)
            {
                JArray items = JArray.Load(reader);
                IList values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JToken item in items)
                    values.Add(item.Type == JTokenType.String ? resolve((string)item, element) : null);
                if (!objectType.IsArray) return values;
                Array array = Array.CreateInstance(element, values.Count);
                values.CopyTo(array, 0);
                return array;
            }
            reader.Skip();
            return existingValue;
        }
    }
}
