// Stand-in for Unity's assets and their loading: Resources (plain prefabs and placeholder files
// under the resources folder), WWW over HTTP (through the process's http_proxy) and file://,
// the download cache, AssetBundle in the plain bundle format, textures decoded and encoded with
// StbImageSharp/StbImageWriteSharp, sprites, materials, shaders, clips. Pixels are never drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Stubs;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        internal static string Root { get { return Settings.Get("resources_path") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        internal static void ClearCache() { s_Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            var key = path + "|" + type.FullName;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            var basePath = Path.Combine(Root, path);
            var name = Path.GetFileName(path);
            Object found = null;
            bool any = type == typeof(Object);
            if ((any || type == typeof(GameObject)) && File.Exists(basePath + ".prefab"))
                found = PrefabText.ParsePrefab(File.ReadAllText(basePath + ".prefab"), name);
            else if (FirstFile(basePath, ".png", ".jpg") is string img && (any || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite)))
            {
                var tex = new Texture2D(2, 2) { name = name };
                tex.LoadImage(File.ReadAllBytes(img));
                found = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            else if (FirstFile(basePath, ".wav", ".ogg", ".mp3") is string snd && (any || type == typeof(AudioClip)))
                found = AudioClip.FromBytes(File.ReadAllBytes(snd), name);
            else if (FirstFile(basePath, ".txt", ".json", ".xml", ".bytes") is string txt && (any || type == typeof(TextAsset)))
                found = new TextAsset(File.ReadAllText(txt)) { m_Bytes = File.ReadAllBytes(txt) };
            if (found != null) { found.name = name; s_Cache[key] = found; }
            return found;
        }
        static string FirstFile(string basePath, params string[] exts) { return exts.Select(e => basePath + e).FirstOrDefault(File.Exists); }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) { var one = Load(path, type); return one == null ? new Object[0] : new[] { one }; }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f), type)).Where(o => o != null).Distinct().ToArray();
        }
        /// <summary>
        /// Nothing is unloaded in this stub and the returned operation is already done, unlike
        /// Unity, which frees unreferenced assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient s_Http;
        readonly string m_Url;
        volatile bool m_Done;
        volatile float m_Progress;
        byte[] m_Bytes;
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null) { }
        WWW(string url, string cacheFile)
        {
            m_Url = url;
            Task.Run(() => Fetch(cacheFile));
        }

        async Task Fetch(string cacheFile)
        {
            try
            {
                if (cacheFile != null && File.Exists(cacheFile)) m_Bytes = File.ReadAllBytes(cacheFile);
                else if (m_Url.StartsWith("file://"))
                {
                    var path = m_Url.Substring(7);
                    if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                    else m_Error = "Couldn't open file " + path;
                }
                else
                {
                    if (s_Http == null) s_Http = new HttpClient();
                    using (var resp = await s_Http.GetAsync(m_Url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        long total = resp.Content.Headers.ContentLength ?? -1;
                        var ms = new MemoryStream();
                        using (var s = await resp.Content.ReadAsStreamAsync())
                        {
                            var buf = new byte[16384]; int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                if (total > 0) m_Progress = Math.Min(0.99f, ms.Length / (float)total);
                            }
                        }
                        m_Bytes = ms.ToArray();
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        else if (cacheFile != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                            File.WriteAllBytes(cacheFile, m_Bytes);
                        }
                    }
                }
            }
            catch (Exception e) { m_Error = e.InnerException?.Message ?? e.Message; }
            m_Done = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            int q = url.IndexOf('?');
            var key = (q < 0 ? url : url.Substring(0, q)) + "#" + version;
            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key)));
            return new WWW(url, Path.Combine(Caching.Folder, hash));
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        /// <summary>
        /// Each read decodes the bytes into a new texture.
        /// </summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Done)
                {
                    int q = m_Url.IndexOf('?');
                    m_Bundle = AssetBundle.FromBytes(bytes, Path.GetFileName(q < 0 ? m_Url : m_Url.Substring(0, q)));
                }
                return m_Bundle;
            }
        }
        public AudioClip GetAudioClip() { return AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(m_Url)); }
        /// <summary>
        /// The threeD argument is ignored in this stub, unlike Unity, where it sets whether the
        /// clip is played in 3D.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(); }
        /// <summary>
        /// Both threeD and stream are ignored in this stub; Unity uses them to set 3D playback and
        /// streaming.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(); }
        public override bool keepWaiting { get { return !m_Done; } }
        /// <summary>
        /// Disposing does nothing in this stub, so a running download goes on, unlike Unity, which
        /// aborts it and frees its data.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        Dictionary<string, GameObject> m_Assets = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle FromBytes(byte[] data, string fallbackName)
        {
            var text = Encoding.UTF8.GetString(data);
            if (!text.Replace("\r", "").Split('\n').Any(l => l.Trim().StartsWith("== ")))
            {
                Debug.LogError("The AssetBundle '" + fallbackName + "' can't be loaded because it was not built with the right version or build target.");
                return null;
            }
            var assets = PrefabText.ParseBundle(text, out var name);
            var b = new AssetBundle { name = name ?? fallbackName };
            foreach (var kv in assets) b.m_Assets[kv.Key] = kv.Value;
            return b;
        }

        public bool Contains(string name) { return m_Assets.ContainsKey(name); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (!m_Assets.TryGetValue(name, out var go)) return null;
            return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
        }
        /// <summary>
        /// The asset is looked up at once and the request comes back already done, unlike Unity,
        /// which loads the asset in the background.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { m_Asset = LoadAsset(name, type), m_Done = true }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var go in m_Assets.Values) go.m_Destroyed = true;
            m_Destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>RGBA bytes, top row first.</summary>
        internal byte[] m_Pixels;
        TextureFormat m_Format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width; m_Height = height; m_Format = format; m_Pixels = new byte[width * height * 4];
        }
        public TextureFormat format { get { return m_Format; } }
        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                m_Width = img.Width; m_Height = img.Height; m_Pixels = img.Data; m_Format = TextureFormat.RGBA32;
                return true;
            }
            catch (Exception)
            {
                // Bad data leaves an all-zero 8x8 texture in this stub, unlike Unity, which shows
                // a small question-mark image.
                m_Width = 8; m_Height = 8; m_Pixels = new byte[8 * 8 * 4];
                return false;
            }
        }
        /// <summary>
        /// markNonReadable is ignored in this stub, unlike Unity, where passing true drops the CPU
        /// copy of the pixels.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) { return LoadImage(data); }
        public byte[] EncodeToPNG()
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(m_Pixels, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(m_Pixels, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        /// <summary>
        /// The pixels are set to black rather than read from the screen or the active render
        /// texture, as Unity does; the area written is still clipped to the texture size.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height && destY + y < m_Height; y++)
                for (int x = 0; x < (int)source.width && destX + x < m_Width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }
        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Only the reported format changes in this stub; the pixels stay uncompressed RGBA, unlike
        /// Unity, which compresses the pixel data.
        /// </summary>
        public void Compress(bool highQuality) { m_Format = TextureFormat.ETC_RGB4; }
        int Index(int x, int y) { return ((m_Height - 1 - y) * m_Width + x) * 4; }
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            int i = Index(x, y);
            return new Color32(m_Pixels[i], m_Pixels[i + 1], m_Pixels[i + 2], m_Pixels[i + 3]);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Color32 c = color; int i = Index(x, y);
            m_Pixels[i] = c.r; m_Pixels[i + 1] = c.g; m_Pixels[i + 2] = c.b; m_Pixels[i + 3] = c.a;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// No GPU resource is allocated in this stub and the call always reports success.
        /// </summary>
        public bool Create() { return true; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out var c) ? c : Color.white; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetInt(string name, int value) { m_Floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { return m_Textures.TryGetValue(name, out var t) ? t : null; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
        }
        /// <summary>A WAV file gives its real length; other data gives a clip of length 0.</summary>
        internal static AudioClip FromBytes(byte[] data, string name)
        {
            if (data.Length >= 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
            {
                int ch = BitConverter.ToInt16(data, 22), rate = BitConverter.ToInt32(data, 24), bits = BitConverter.ToInt16(data, 34);
                int pos = 12;
                while (pos + 8 <= data.Length)
                {
                    int size = BitConverter.ToInt32(data, pos + 4);
                    if (Encoding.ASCII.GetString(data, pos, 4) == "data" && ch > 0 && bits > 0)
                        return Create(name, size / (ch * bits / 8), ch, rate, false);
                    pos += 8 + size;
                }
            }
            return new AudioClip { name = name };
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        internal byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; m_Bytes = Encoding.UTF8.GetBytes(text); }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
    }
}
