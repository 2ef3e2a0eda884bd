// Stand-in for the Unity engine: assets (Texture, Sprite, TextAsset), Resources, Application, QualitySettings, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture?.name };
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    // Assets registered by the host (Engine.Prefab / Engine.RegisterResource) first; else the file
    // <AppContext.BaseDirectory>/Resources/<path>.<ext>: an image (.png/.jpg) gives a Sprite or a Texture2D (no pixels),
    // another file a TextAsset. Loaded files are cached, so loading twice gives the same object.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Unity gives the sprites sliced from the image; here the whole image is one sprite.
        public static T[] LoadAll<T>(string path) where T : Object => Load(path, typeof(T)) is T t ? new[] { t } : new T[0];

        static Object Load(string path, Type type)
        {
            if (Engine.resources.TryGetValue(path, out Object registered))
            {
                if (type.IsInstanceOfType(registered))
                {
                    return registered;
                }
                if (registered is GameObject go && typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
            }
            if (!cache.TryGetValue((path, type), out Object result))
            {
                string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                string dir = Path.GetDirectoryName(full);
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
                string name = Path.GetFileName(path);
                if (file != null && imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                {
                    result = type == typeof(Sprite) ? new Sprite { name = name }
                        : type.IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(0, 0) { name = name } : null;
                }
                else if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    result = new TextAsset(File.ReadAllText(file)) { name = name };
                }
                cache[(path, type)] = result;
            }
            return result;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        static string dataPath;

        // Android: the game's normal mobile path.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        // Stand-in: settable; defaults to env GAME_DATA_DIR, else "save" under the current directory.
        public static string persistentDataPath
        {
            get => dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
            set => dataPath = value;
        }

        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class QualitySettings
    {
        internal const int DefaultLevel = 3;
        internal static int level = DefaultLevel;

        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetLevel(Math.Min(5, level + 1));

        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetLevel(Math.Max(0, level - 1));

        static void SetLevel(int value)
        {
            level = value;
            Debug.Log("Quality level: " + level);
        }

        public static int GetQualityLevel() => level;
    }

    // Quiet unless env GAME_DEBUG is set (then echoed to stderr); the last lines stay in Lines for the host.
    // Exceptions caught by the engine loop always go to stderr (each distinct one once).
    public static class Debug
    {
        static readonly bool echo = Environment.GetEnvironmentVariable("GAME_DEBUG") != null;
        static readonly HashSet<string> shown = new HashSet<string>();

        public static readonly List<string> Lines = new List<string>();

        public static void Log(object message) => Add(Convert.ToString(message), echo);

        public static void LogError(object message) => Add("Error: " + message, echo);

        public static void LogException(Exception exception)
        {
            string line = "Exception: " + exception;
            Add(line, echo || shown.Add(line));
        }

        static void Add(string line, bool toConsole)
        {
            Lines.Add(line);
            if (Lines.Count > 500)
            {
                Lines.RemoveAt(0);
            }
            if (toConsole)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
