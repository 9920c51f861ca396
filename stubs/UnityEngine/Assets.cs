// Stand-in for the Unity engine: assets and rendering/audio components (materials, renderers, camera,
// textures, sprites, text assets, Resources, audio), RenderSettings and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unlike Unity, which gives null for a shader it cannot find, this stub returns a new
        /// Shader for any name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; color = source.color; shader = source.shader; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
        /// <summary>
        /// Unlike Unity, where reading material makes a copy for this renderer, the getter here
        /// returns the stored material itself, and null when there is none.
        /// </summary>
        public Material material
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float[] layerCullDistances { get; set; } = new float[32];
    }

    public class ParticleSystem : Component { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, textureRect = rect };
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static readonly string[] exts = { ".txt", ".xml", ".json", ".bytes", ".csv", "" };

        /// <summary>
        /// Unlike Unity, which loads assets built into the player, this stub reads a file from a
        /// Resources folder on disk and only ever returns a TextAsset.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (var root in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                foreach (var ext in exts)
                {
                    string f = Path.Combine(root, "Resources", path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = path.Substring(path.LastIndexOf('/') + 1) };
                }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public AudioClip clip;
        /// <summary>
        /// Nothing is played; the clip name is written to the console.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { if (clip != null) Console.Out.WriteLine("Sound: " + clip.name); }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    /// <summary>
    /// Unlike Unity, which uses the platform's own store, this stub keeps ints and floats in a text
    /// file at path, read on first use and written only by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, object> data;

        public static string path
        {
            get => file ??= Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != ""
                ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "bike-racer", "playerprefs.txt");
            set { file = value; data = null; }
        }

        static Dictionary<string, object> D
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (!File.Exists(path)) return data;
                var ci = CultureInfo.InvariantCulture;
                foreach (var line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf('=');
                    if (i < 0 || line.Length < i + 3 || line[i + 2] != ':') continue;
                    string k = line.Substring(0, i), v = line.Substring(i + 3);
                    switch (line[i + 1])
                    {
                        case 'i': if (int.TryParse(v, NumberStyles.Integer, ci, out int n)) data[k] = n; break;
                        case 'f': if (float.TryParse(v, NumberStyles.Float, ci, out float f)) data[k] = f; break;
                    }
                }
                return data;
            }
        }

        static T Get<T>(string key, T def) => D.TryGetValue(key, out var v) && v is T t ? t : def;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => D[key] = value;
        public static void SetFloat(string key, float value) => D[key] = value;
        public static void DeleteAll() => data = new Dictionary<string, object>();

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in D)
                lines.Add(kv.Key + "=" + kv.Value switch
                {
                    int n => "i:" + n.ToString(CultureInfo.InvariantCulture),
                    _ => "f:" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture),
                });
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(path, lines);
        }
    }
}
