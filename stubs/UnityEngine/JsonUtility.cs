// Stand-in for Unity's JsonUtility: Unity's field rules (see SerializationRules), enums written as numbers (names also read),
// an Object reference written as its Resources path and loaded back through Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var target = SerializationRules.CreateInstance(type);
            ReadInto(JObject.Parse(json), target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) ReadInto(JObject.Parse(json), objectToOverwrite);
        }

        static JToken Write(object value, Type type)
        {
            if (value == null)
                return typeof(Object).IsAssignableFrom(type) || type == typeof(string) ? JValue.CreateNull() : Write(SerializationRules.CreateInstance(type), type);
            // Unity writes such a reference as an object holding its instance ID, not as a path.
            if (value is Object asset && !(value is ScriptableObject && type == value.GetType() && asset._resourcePath == null))
                return asset._resourcePath != null ? new JValue(asset._resourcePath) : JValue.CreateNull();
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (value is string || type.IsPrimitive) return new JValue(value);
            if (value is IList list)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var array = new JArray();
                foreach (var e in list) array.Add(Write(e, elementType));
                return array;
            }
            if (value is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            var obj = new JObject();
            foreach (var f in SerializationRules.SerializedFields(value.GetType()))
                if (!SerializationRules.IsEngineType(f.DeclaringType) || !(value is Object))
                    obj[f.Name] = Write(f.GetValue(value), f.FieldType);
            return obj;
        }

        static void ReadInto(JObject json, object target)
        {
            foreach (var f in SerializationRules.SerializedFields(target.GetType()))
            {
                if (SerializationRules.IsEngineType(f.DeclaringType) && target is Object) continue;
                if (json.TryGetValue(f.Name, out var token))
                    f.SetValue(target, Read(token, f.FieldType, f.GetValue(target)));
            }
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        static object Read(JToken token, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return token.Type == JTokenType.String ? Resources.Load((string)token, type) : null;
            if (type.IsEnum)
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, token.ToObject<long>());
            if (type == typeof(string)) return token.Type == JTokenType.Null ? null : token.ToString();
            if (type.IsPrimitive) return token.ToObject(type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                if (token is JArray array)
                    foreach (var e in array) items.Add(Read(e, elementType, null));
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var e in items) newList.Add(e);
                return newList;
            }
            if (!(token is JObject jo)) return existing;
            var target = existing ?? SerializationRules.CreateInstance(type);
            ReadInto(jo, target);
            return target;
        }
    }
}
