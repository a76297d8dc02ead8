// Stand-in for Unity's application paths, PlayerPrefs, Resources and the asset types the scripts
// load (TextAsset, Sprite, Texture2D, WWW). Not Unity: Resources reads the Resources folder copied
// beside the program, and PlayerPrefs is a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string identifier { get; set; } = "com.example.penalty";

        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "com.example.penalty");

        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "com.example.penalty");

        public static void OpenURL(string url)
        {
            Engine.Out.WriteLine("OpenURL " + url);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string[]> _prefs;
        private static string _loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        /// <summary>Each entry is [kind, value]; the file is read again when the data path changes.</summary>
        private static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (_prefs == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _prefs = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }

                return _prefs;
            }
        }

        private static string Get(string key, string kind)
        {
            return Prefs.TryGetValue(key, out var entry) && entry[0] == kind ? entry[1] : null;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s") ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var value = Get(key, "i");
            return value == null ? defaultValue : int.Parse(value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var value = Get(key, "f");
            return value == null ? defaultValue : float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = new[] { "s", value };
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = new[] { "i", value.ToString() };
        }

        public static void SetFloat(string key, float value)
        {
            Prefs[key] = new[] { "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) };
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>Keeps the PNG bytes it is given; its size is read from the PNG header.</summary>
    public class Texture2D : Object
    {
        private byte[] _png = new byte[0];

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            _png = data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return _png;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public static class Resources
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>The asset at path (no extension), or null where there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && Accepts<T>(f));
            return file == null ? null : (T)LoadFile(file, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(Accepts<T>).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)LoadFile(f, typeof(T))).ToArray();
        }

        private static bool Accepts<T>(string file)
        {
            return typeof(T) == typeof(TextAsset) || Path.GetExtension(file) == ".png";
        }

        private static Object LoadFile(string file, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset)) return new TextAsset { name = name, text = File.ReadAllText(file) };
            var texture = new Texture2D(0, 0) { name = name };
            texture.LoadImage(File.ReadAllBytes(file));
            if (type == typeof(Texture2D)) return texture;
            return new Sprite { name = name };
        }
    }

    /// <summary>Fetches a file:// or http:// URL when created; yielding it waits until it is done.</summary>
    public class WWW : YieldInstruction
    {
        private readonly byte[] _bytes;

        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                    _bytes = File.ReadAllBytes(uri.LocalPath);
                else
                    using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                        _bytes = client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string error { get; private set; }

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(_bytes);
                return texture;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Present so that the namespace the scripts import exists; nothing calls it.</summary>
    public static class UnityWebRequest
    {
    }
}
