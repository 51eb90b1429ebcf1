// Stand-in for UnityEngine.JsonUtility (engine host, not rebuilt), over Newtonsoft.Json with Unity's
// rules: public and [SerializeField] fields of [Serializable] types, arrays and lists, enums as
// integers; no properties, delegates or statics; null strings, arrays, lists and nested objects are
// read and written as empty. A Sprite is written as its name, another asset as its Resources path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType(), 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity's FromJson rejects a type derived from UnityEngine.Object, while this stub
            // builds an instance of it anyway.
            return Read(JObject.Parse(json), type, null, 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Read(JObject.Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && (t.Namespace != "UnityEngine" || t.IsValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), false);
                    if (marked && !field.IsInitOnly && IsSerializable(field.FieldType)) yield return field;
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            var element = ElementType(type);
            if (element != null) return ElementType(element) == null && IsSerializable(element);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsGenericType) return false;
            return type.IsSerializable;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        private static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static object Empty(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (ElementType(type) != null) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || depth > MaxDepth) return null;
            return Read(new JObject(), type, null, depth);
        }

        private static JToken Write(object value, Type type, int depth)
        {
            // Unity's JsonUtility writes such a reference as an object holding its instance ID,
            // not as a name or a path.
            if (depth > 0 && typeof(Object).IsAssignableFrom(type))
            {
                var asset = value as Object;
                if (asset == null) return new JValue("");
                return new JValue(asset is Sprite ? asset.name : Resources.PathOf(asset) ?? "");
            }
            if (value == null) value = Empty(type, depth + 1);
            if (value == null) return JValue.CreateNull();
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (type.IsPrimitive || type == typeof(string)) return new JValue(value);
            var element = ElementType(type);
            if (element != null) return new JArray(((IEnumerable)value).Cast<object>().Select(e => Write(e, element, depth + 1)));
            var json = new JObject();
            if (depth > MaxDepth) return json;
            foreach (var field in Fields(type)) json[field.Name] = Write(field.GetValue(value), field.FieldType, depth + 1);
            return json;
        }

        private static object Read(JToken token, Type type, object existing, int depth)
        {
            if (depth > 0 && typeof(Object).IsAssignableFrom(type))
            {
                string text = token.Type == JTokenType.String ? (string)token : null;
                if (string.IsNullOrEmpty(text)) return null;
                return type == typeof(Sprite) ? Resources.PlaceholderSprite(text) : Resources.Load(text, type);
            }
            if (token == null || token.Type == JTokenType.Null) return existing ?? Empty(type, depth);
            if (type.IsEnum) return Enum.ToObject(type, token.ToObject<long>());
            if (type.IsPrimitive || type == typeof(string)) return token.ToObject(type);
            var element = ElementType(type);
            if (element != null)
            {
                var items = token is JArray array ? array.Select(e => Read(e, element, null, depth + 1)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            object target = existing ?? Create(type);
            var obj = token as JObject ?? new JObject();
            foreach (var field in Fields(type))
            {
                if (obj.TryGetValue(field.Name, out var child)) field.SetValue(target, Read(child, field.FieldType, null, depth + 1));
                else if (field.GetValue(target) == null && depth < MaxDepth) field.SetValue(target, Empty(field.FieldType, depth + 1));
            }
            return target;
        }
    }
}
