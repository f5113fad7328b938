// Stand-in for Unity's Resources (Unity's engine is not available here): assets read from files under a Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Unity's Resources. Load(path) reads RootPath/&lt;path&gt;.json as a ScriptableObject asset: the JSON holds the
    /// asset's serialized fields (as JsonUtility writes them) and is read onto a new instance of the ScriptableObject, after
    /// which ISerializationCallbackReceiver.OnAfterDeserialize runs and then Awake and OnEnable are sent, in Unity's order. The asset's type is the requested one, or for the untyped Load
    /// a "$type" field naming the type's full name. A string in a field of a UnityEngine.Object type is the Resources path of
    /// another asset, loaded in turn. Requested as a TextAsset (or untyped, without "$type"), a .txt, .json, .bytes, .xml,
    /// .csv, .html, .htm, .yaml or .fnt file gives a TextAsset. Assets are cached per file and named after it. Objects
    /// registered with the stand-in-only Register (e.g. prefabs the host builds) are returned for their paths.</summary>
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.Ordinal);
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static string rootPath;

        // ---- stand-in-only ----
        /// <summary>The folder assets are read from: by default the Resources folder beside the running program (the game's
        /// build copies src/Resources there). Setting null restores the default.</summary>
        public static string RootPath
        {
            get => rootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => rootPath = value;
        }

        /// <summary>Makes Load(path) return this object (or, for a component type, that component of this GameObject). Null removes it.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset == null) registered.Remove(Normalize(path));
            else registered[Normalize(path)] = asset;
        }

        /// <summary>Forgets the assets loaded from files, so that the next Load reads the files again.</summary>
        public static void ClearCache() => cache.Clear();

        // ---- Unity API ----
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) throw new ArgumentNullException(nameof(systemTypeInstance));
            Type type = systemTypeInstance;
            path = Normalize(path);

            if (registered.TryGetValue(path, out Object own) && own != null)
            {
                if (type.IsInstanceOfType(own)) return own;
                if (own is GameObject gameObject && typeof(Component).IsAssignableFrom(type)) return gameObject.GetComponent(type);
            }

            string jsonFile = Find(path + ".json");
            if (jsonFile != null && typeof(TextAsset) != type)
            {
                Object asset = LoadAsset(jsonFile, type);
                if (asset != null) return asset;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string textFile = TextExtensions.Select(extension => Find(path + extension)).FirstOrDefault(file => file != null);
            if (textFile == null) return null;
            if (cache.TryGetValue(textFile, out Object cachedText) && cachedText != null) return cachedText;
            var textAsset = new TextAsset(File.ReadAllBytes(textFile)) { name = Path.GetFileNameWithoutExtension(textFile) };
            cache[textFile] = textAsset;
            return textAsset;
        }

        /// <summary>Nothing to free here (loaded assets stay cached); returns a completed operation.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        private static Object LoadAsset(string file, Type requested)
        {
            string key = file + "|asset";
            if (cache.TryGetValue(key, out Object cached) && cached != null) return requested.IsInstanceOfType(cached) ? cached : null;

            string json = File.ReadAllText(file);
            Type type = null;
            try
            {
                if (JToken.Parse(json) is JObject fields && fields["$type"] is JValue named && named.Type == JTokenType.String)
                {
                    Type found = FindType((string)named);
                    if (found != null && requested.IsAssignableFrom(found)) type = found;
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
                return null;
            }
            if (type == null && requested != typeof(Object) && !requested.IsAbstract) type = requested;
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;

            // As Unity loads an asset: the fields are read (then OnAfterDeserialize runs), then Awake and OnEnable are sent.
            ScriptableObject asset = ScriptableObject.Construct(type);
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[key] = asset; // before reading, so that assets may reference each other
            try { JsonUtility.Populate(json, asset, (path, fieldType) => Load(path, fieldType)); }
            catch (ArgumentException e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); }
            ScriptableObject.Awaken(asset);
            return asset;
        }

        private static Type FindType(string fullName) =>
            Type.GetType(fullName, false) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);

        private static string Normalize(string path) => path.Replace('\\', '/').Trim().Trim('/');

        /// <summary>The file at this path under RootPath; on case-sensitive file systems the names are also matched ignoring case.</summary>
        private static string Find(string relative)
        {
            string root = RootPath;
            string exact = Path.Combine(root, relative);
            if (File.Exists(exact)) return exact;
            if (!Directory.Exists(root)) return null;
            string current = root;
            string[] parts = relative.Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length && current != null; i++)
            {
                IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                current = entries.FirstOrDefault(entry => string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase));
            }
            return current;
        }
    }
}
