// Stand-in for the Unity engine (UnityEngine): scenes, Resources, AssetBundle and the plain assets (textures, sprites, text, audio clips).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal class Op : AsyncOperation { internal string name; internal bool unload; internal int frame; }
        internal static readonly List<Op> ops = new List<Op>();

        public static void RegisterScene(string name, Action build) { builders[name] = build; }
        /// <summary>
        /// Builds the scene within this call, whereas Unity finishes a LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string name) { Eng.Build(name); }

        /// <summary>
        /// The mode argument is ignored, so a Single load here keeps every open scene, where Unity
        /// closes them.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return new AsyncOperation().Done();
            }
            var o = new Op { name = sceneName, frame = Time.frameCount };
            ops.Add(o);
            return o;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!Eng.scenes.Exists(s => s.name == sceneName)) { Debug.LogError("Scene to unload is invalid: " + sceneName); return null; }
            var o = new Op { name = sceneName, unload = true };
            ops.Add(o);
            return o;
        }

        // Runs at the end of each frame: loads reach 0.9 a frame after they were asked for, then build once allowed.
        internal static void Process()
        {
            foreach (var o in ops.ToArray())
            {
                if (o.unload) Eng.Unload(o.name);
                else
                {
                    if (o.frame >= Time.frameCount) continue;
                    o.prog = Math.Max(o.prog, 0.9f);
                    if (!o.allowSceneActivation) continue;
                    Eng.Build(o.name);
                }
                ops.Remove(o);
                o.Done();
            }
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        public static void RegisterPrefab(string key, Func<GameObject> build) { builders[key] = build; }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) && builders.ContainsKey(path)) return Eng.Template(path);
            // An asset that doesn't exist still comes back as a new empty object named after the
            // last path part, where Unity returns null.
            return Eng.Blank(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { a = Load(path, typeof(T)) }; }
        /// <summary>
        /// Completes at once and frees nothing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation().Done(); }
        // The live objects, inactive ones included (prefab templates left out).
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in Eng.all)
            {
                if (g.transform.root.gameObject.scn == Eng.Tpl) continue;
                if (g is T) l.Add(g as T);
                foreach (var c in g.comps) if (c is T) l.Add(c as T);
            }
            return l.ToArray();
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object a;
        internal ResourceRequest() { Done(); }
        public Object asset { get { return a; } }
    }

    public sealed class AssetBundle : Object
    {
        string file;
        AssetBundle() { }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { file = path, nm = Path.GetFileName(path) };
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { b = LoadFromFile(path) }; }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (type == typeof(GameObject)) return Eng.Template(name);
            // Gives the whole bundle file as text under any name, where Unity looks the asset up
            // in the bundle and gives null if it is absent.
            if (type == typeof(TextAsset)) return new TextAsset { b = File.ReadAllBytes(file), nm = name };
            if (type != typeof(Texture2D) && type != typeof(Sprite)) return Eng.Blank(type, name);
            var h = new byte[24];
            using (var f = File.OpenRead(file)) f.Read(h, 0, 24);
            bool png = h[0] == 0x89 && h[1] == 'P' && h[2] == 'N' && h[3] == 'G';
            // Only the PNG header's width and height are used and no pixels load, so a file that
            // is not a PNG gives a 0 by 0 texture.
            var t = png ? new Texture2D(Png.BE(h, 16), Png.BE(h, 20)) : new Texture2D(0, 0);
            t.nm = name;
            if (type == typeof(Texture2D)) return t;
            var s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            s.nm = name;
            return s;
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { a = LoadAsset(name, type) }; }
        /// <summary>
        /// The argument is ignored and objects loaded from the bundle stay alive, whereas Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { dead = true; }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle b;
        internal AssetBundleCreateRequest() { Done(); }
        public AssetBundle assetBundle { get { return b; } }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal Object a;
        internal AssetBundleRequest() { Done(); }
        public Object asset { get { return a; } }
    }

    public sealed class TextAsset : Object
    {
        internal byte[] b = new byte[0];
        internal TextAsset() { }
        public string text
        {
            get { int o = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, o, b.Length - o); }
        }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>
        /// Every clip reports one second, unlike Unity, which gives the clip's real duration.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class Texture : Object
    {
        internal int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public sealed class Texture2D : Texture
    {
        TextureFormat f = TextureFormat.RGBA32;
        Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { f = textureFormat; }
        /// <summary>
        /// Both do nothing, so EncodeToPNG below returns blank pixels whatever was read.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public byte[] EncodeToPNG() { return Png.Blank(w, h, f == TextureFormat.RGB24 ? 3 : 4); }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, nm = texture != null ? texture.nm : "" }; }
    }

    // A blank (all zero) PNG of the given size: zlib-wrapped deflate of the rows, with CRC32 and Adler-32.
    static class Png
    {
        static uint[] crc;
        internal static int BE(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
        static void Put(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        internal static byte[] Blank(int w, int h, int ch)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var hd = new byte[13];
            Put(hd, 0, (uint)w); Put(hd, 4, (uint)h); hd[8] = 8; hd[9] = (byte)(ch == 3 ? 2 : 6);
            Chunk(ms, "IHDR", hd);
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            var row = new byte[1 + w * ch];
            using (var d = new DeflateStream(z, CompressionMode.Compress, true))
                for (int y = 0; y < h; y++) d.Write(row, 0, row.Length);
            var ad = new byte[4];
            Put(ad, 0, (uint)((long)h * row.Length % 65521) << 16 | 1);
            z.Write(ad, 0, 4);
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            Put(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            if (crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ c >> 1 : c >> 1; t[n] = c; }
                crc = t;
            }
            uint r = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++) r = crc[(r ^ b[i]) & 0xFF] ^ r >> 8;
            Put(b, data.Length + 8, r ^ 0xFFFFFFFF);
            s.Write(b, 0, b.Length);
        }
    }
}
