// Stand-in for the Unity engine: assets (Texture, Sprite, TextAsset), Resources, Application, QualitySettings, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }

    // Assets registered by the host (Engine.Prefab / Engine.RegisterResource) first; else files under
    // <AppContext.BaseDirectory>/Resources/<path>.<ext>: images (.png/.jpg) give Texture2D/Sprite (no pixels), other
    // files TextAsset. Loaded files are cached, so loading twice gives the same object.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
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
            if (cache.TryGetValue((path, type), out Object cached))
            {
                return cached;
            }
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : Array.Empty<string>();
            Object result = null;
            string image = files.FirstOrDefault(IsImage);
            string text = files.FirstOrDefault(f => !IsImage(f) && !f.EndsWith(".meta"));
            if (image != null && (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || (type == typeof(Object) && text == null)))
            {
                result = type == typeof(Sprite) ? LoadSprite(image) : LoadTexture(image);
            }
            else if (text != null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                result = new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) };
            }
            cache[(path, type)] = result;
            return result;
        }

        // One asset per registered path or image file at that path or in that folder.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (var pair in Engine.resources.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if ((pair.Key == path || pair.Key.StartsWith(path + "/")) && pair.Value is T t)
                {
                    found.Add(t);
                }
            }
            string full = Path.Combine(Root, path);
            var files = new List<string>();
            if (Directory.Exists(full))
            {
                files.AddRange(Directory.GetFiles(full).Where(IsImage).OrderBy(f => f, StringComparer.Ordinal));
            }
            else if (Directory.Exists(Path.GetDirectoryName(full)))
            {
                files.AddRange(Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*").Where(IsImage));
            }
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(Root, f);
                string assetPath = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).Replace('\\', '/');
                if (Load(assetPath, typeof(T)) is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        static bool IsImage(string file) => imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());

        static Texture2D LoadTexture(string file)
        {
            int w = 0;
            int h = 0;
            byte[] head = new byte[24];
            using (FileStream s = File.OpenRead(file))
            {
                // PNG: width and height are the big-endian ints at bytes 16 and 20.
                if (s.Read(head, 0, 24) == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                {
                    w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
                    h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
                }
            }
            return new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static Sprite LoadSprite(string file)
        {
            Texture2D t = LoadTexture(file);
            return Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        static string dataPath;

        // Android: the game's normal mobile path.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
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

        public static void IncreaseLevel(bool applyExpensiveChanges = false) => level = Math.Min(5, level + 1);

        public static void DecreaseLevel(bool applyExpensiveChanges = false) => level = Math.Max(0, level - 1);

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

        public static void LogWarning(object message) => Add("Warning: " + message, echo);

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
