// Stand-in for Unity's PlayerPrefs (kept in one JSON file that the host names) and JsonUtility
// (public and [SerializeField] fields of [Serializable] types; UnityEngine.Object references left out).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static string path;
        static JsonObject values = new JsonObject();

        internal static void Open(string file)
        {
            path = file;
            values = file != null && File.Exists(file) && new FileInfo(file).Length > 0 ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
        }

        public static string GetString(string key, string defaultValue = "") { return values[key] is JsonNode n ? n.GetValue<string>() : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return values[key] is JsonNode n ? n.GetValue<int>() : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values = new JsonObject(); }

        public static void Save()
        {
            if (path != null)
                File.WriteAllText(path, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            // Types deriving from UnityEngine.Object are created here like any other type. Unity's
            // FromJson refuses them with an ArgumentException, and they need FromJsonOverwrite
            // instead.
            object obj = Activator.CreateInstance(typeof(T), true);
            Read(JsonNode.Parse(json).AsObject(), obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Read(JsonNode.Parse(json).AsObject(), objectToOverwrite);
        }

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, const or [NonSerialized], base types included.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }
        internal static bool IsSerializableClass(Type t) { return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t != typeof(string); }

        static JsonNode Write(object value, Type type)
        {
            if (type == typeof(string))
                return JsonValue.Create((string)value ?? "");
            if (type.IsEnum)
                return JsonValue.Create(Convert.ToInt32(value));
            if (type.IsPrimitive)
                return JsonSerializer.SerializeToNode(value, type);
            if (type.IsArray || IsList(type))
            {
                JsonArray array = new JsonArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        array.Add(Write(item, ElementType(type)));
                return array;
            }
            if (value == null)
                value = Activator.CreateInstance(type, true);
            if (value is ISerializationCallbackReceiver receiver)
                receiver.OnBeforeSerialize();
            JsonObject obj = new JsonObject();
            foreach (FieldInfo f in SerializedFields(type))
                if (Serializable(f.FieldType))
                    obj[f.Name] = Write(f.GetValue(value), f.FieldType);
            return obj;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray || IsList(t))
                t = ElementType(t);
            return t == typeof(string) || t.IsPrimitive || t.IsEnum || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false)) || (IsSerializableClass(t) && !typeof(Object).IsAssignableFrom(t));
        }

        static void Read(JsonObject json, object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
                if (Serializable(f.FieldType) && json[f.Name] is JsonNode node)
                    f.SetValue(target, ReadValue(node, f.FieldType, f.GetValue(target)));
            if (target is ISerializationCallbackReceiver receiver)
                receiver.OnAfterDeserialize();
        }

        static object ReadValue(JsonNode node, Type type, object existing)
        {
            if (type == typeof(string))
                return node.GetValue<string>();
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive)
                return JsonSerializer.Deserialize(node, type);
            if (type.IsArray || IsList(type))
            {
                JsonArray array = node.AsArray();
                Type element = ElementType(type);
                IList list = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                IList old = existing as IList;
                for (int i = 0; i < array.Count; i++)
                {
                    object item = ReadValue(array[i], element, old != null && i < old.Count ? old[i] : null);
                    if (type.IsArray)
                        list[i] = item;
                    else
                        list.Add(item);
                }
                return list;
            }
            object obj = existing ?? Activator.CreateInstance(type, true);
            Read(node.AsObject(), obj);
            return obj;
        }
    }
}
