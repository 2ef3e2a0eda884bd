// Stand-in for the Unity engine: JsonUtility (serialisable fields, as Unity does) and PlayerPrefs (a JSON file in
// Application.persistentDataPath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Public fields and [SerializeField] fields (not static, readonly or [NonSerialized]); enums as numbers, null
        // strings as "", null arrays/lists as [], null nested classes as empty objects.
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)));

        /// <summary>
        /// A top-level array, list or primitive is written here as a bare JSON value; Unity's
        /// JsonUtility handles only an object or struct at the top level.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream))
            {
                Write(w, obj, obj.GetType());
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)v);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)v);
            }
            else if (t.IsPrimitive || t == typeof(decimal))
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (ElementType(t) is Type et)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)v ?? Array.Empty<object>())
                {
                    Write(w, item, et);
                }
                w.WriteEndArray();
            }
            else
            {
                // Any class is written field by field here, also without [Serializable]; Unity
                // skips a field whose custom class type lacks that attribute.
                w.WriteStartObject();
                v ??= Activator.CreateInstance(t);
                foreach (FieldInfo f in Fields(t))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(v), f.FieldType);
                }
                w.WriteEndObject();
            }
        }

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>
        /// A top-level array or primitive is read here too; Unity's FromJson requires JSON that
        /// represents an object.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            using JsonDocument doc = JsonDocument.Parse(json);
            return (T)Read(doc.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True;
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return Convert.ChangeType(e.GetDouble(), t);
            }
            if (ElementType(t) is Type et)
            {
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et)).ToList() : new List<object>();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                return list;
            }
            object obj = Activator.CreateInstance(t, true);
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (FieldInfo f in Fields(t))
                {
                    if (e.TryGetProperty(f.Name, out JsonElement p))
                    {
                        f.SetValue(obj, Read(p, f.FieldType));
                    }
                }
            }
            return obj;
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath: written on Save, on every Set and delete; read
    // on first use after Engine.Reset or a change of persistentDataPath. The game keeps strings only.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string File_ => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                if (store == null || loadedFrom != File_)
                {
                    loadedFrom = File_;
                    store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
                }
                return store;
            }
        }

        internal static void Reload() => store = null;

        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => Data.Strings.ContainsKey(key);

        public static void SetString(string key, string value)
        {
            Data.Strings[key] = value;
            // Each SetString writes the file at once here; Unity keeps changes in memory until
            // Save or the application quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.Strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            loadedFrom = File_;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File_));
            File.WriteAllText(File_, JsonSerializer.Serialize(Data));
        }
    }
}
