// Stand-in for the Unity engine (UnityEngine): blank assets, silent audio and renderers, Resources.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Blank assets: textures, fonts, meshes and clips hold no pixels, geometry or sound, unlike
    /// Unity's.
    /// </summary>
    public class Texture : Object { }
    public class Texture2D : Texture
    {
        static Texture2D white;
        public static Texture2D whiteTexture => white ?? (white = new Texture2D { name = "UnityWhite" });
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Vector2[] uv { get; set; } = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
    }
    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Only _MainTex is kept and other names are ignored, whereas Unity's Material stores a
        /// texture under any property name.
        /// </summary>
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; }
    }
    public class Font : Object { }
    public class Mesh : Object { }
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioClip : Object { }

    // Keeps its state; plays nothing.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".json", ".txt", ".bytes" };
        static readonly string[] audioExt = { ".mp3", ".ogg", ".wav" };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Only text and audio files are found, in a Resources folder beside the executable; other
        /// types give null, unlike Unity.
        /// </summary>
        static Object Load(string path, Type type)
        {
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in textExt)
                    if (File.Exists(baseName + ext)) return new TextAsset(File.ReadAllText(baseName + ext)) { name = Path.GetFileName(path) };
            }
            if (type.IsAssignableFrom(typeof(AudioClip)))
            {
                if (audioExt.Any(e => File.Exists(baseName + e))) return new AudioClip { name = Path.GetFileName(path) };
            }
            return null;
        }
        // Unity also returns inactive objects and assets; here every live object, inactive ones included.
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindAll(type, true);
    }
}

namespace UnityEngine
{
    public struct CombineInstance
    {
    }

    public enum FontStyle { Normal }

    public enum TextAnchor { UpperLeft }
}
