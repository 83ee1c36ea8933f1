// Stand-in for the Unity engine (UnityEngine): device and platform (Application, Screen, SystemInfo, PlayerPrefs, Input, WWW, AndroidJavaObject).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public static class Application
    {
        /// <summary>
        /// This path is settable and sits under the system temp folder, while Unity's
        /// persistentDataPath is read-only and points to a folder chosen per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-streaming");
        /// <summary>
        /// This is settable and defaults to Android, while Unity's platform is read-only and
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.DefaultCompany.ARGlobe";
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; set; }
        public static string lastOpenedURL { get; set; }
        /// <summary>
        /// Only a flag is set and a line logged, while Unity's Quit shuts down the running player.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("[Application] Quit"); }
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("[Application] OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable fixed values here, while Unity's are read-only and report
        /// the real screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class SystemInfo
    {
        static string file, id;
        /// <summary>
        /// The value is a random GUID stored in deviceid.txt, so it changes whenever that file or
        /// folder changes, while Unity derives it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                lock (typeof(SystemInfo))
                {
                    var f = Path.Combine(Application.persistentDataPath, "deviceid.txt");
                    if (f == file) return id;
                    id = File.Exists(f) ? File.ReadAllText(f).Trim() : "";
                    if (id.Length == 0) { id = Guid.NewGuid().ToString("N"); Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(f, id); }
                    file = f;
                    return id;
                }
            }
        }
    }

    // Kept in playerprefs.txt in the persistent data folder, one escaped "key<TAB>typed value" a line, written on each change.
    public static class PlayerPrefs
    {
        static readonly object L = new object();
        static Dictionary<string, string> d;
        static string file;

        internal static void Drop() { lock (L) d = null; }
        static Dictionary<string, string> D()
        {
            var f = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
            if (d != null && f == file) return d;
            file = f; d = new Dictionary<string, string>();
            if (File.Exists(f))
                foreach (var l in File.ReadAllLines(f))
                {
                    int i = l.IndexOf('\t');
                    if (i > 0) d[Uri.UnescapeDataString(l.Substring(0, i))] = Uri.UnescapeDataString(l.Substring(i + 1));
                }
            return d;
        }
        /// <summary>
        /// Each change rewrites the file at once, while Unity writes PlayerPrefs to disk only on
        /// Save or when the application quits.
        /// </summary>
        static void Set(string k, string v) { lock (L) { D()[k] = v; Save(); } }
        static string Get(string k, char type) { lock (L) { string v; return D().TryGetValue(k, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null; } }

        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void Save()
        {
            lock (L)
            {
                var sb = new StringBuilder();
                foreach (var kv in D()) sb.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, sb.ToString());
            }
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Fed by the player between frames; what was fed is latched at the start of the next frame.
    public static class Input
    {
        static Vector3 pendPos, pos;
        static bool pendHeld, held, was;
        static Dictionary<string, float> pendAx = new Dictionary<string, float>(), ax = new Dictionary<string, float>();
        static Touch[] pendT = new Touch[0], cur = new Touch[0];
        static HashSet<KeyCode> pendK = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static void SetMouse(Vector3 position, bool held) { pendPos = position; pendHeld = held; }
        public static void SetAxis(string axis, float value) { pendAx[axis] = value; }
        public static void SetTouches(params Touch[] touches) { pendT = touches ?? new Touch[0]; }
        public static void PressKey(KeyCode key) { pendK.Add(key); }

        internal static void Latch()
        {
            was = held; held = pendHeld; pos = pendPos;
            ax = pendAx; pendAx = new Dictionary<string, float>();
            cur = pendT; pendT = new Touch[0];
            down = pendK; pendK = new HashSet<KeyCode>();
        }
        internal static void EndFrame() { ax.Clear(); cur = new Touch[0]; down = new HashSet<KeyCode>(); }
        internal static void Clear() { pendHeld = held = was = false; pendPos = pos = Vector3.zero; pendAx.Clear(); pendT = new Touch[0]; pendK.Clear(); EndFrame(); }

        public static Vector3 mousePosition { get { return cur.Length > 0 ? (Vector3)cur[0].position : pos; } }
        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false, unlike Unity, which
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !was; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && was; }
        public static float GetAxis(string axisName) { float v; return ax.TryGetValue(axisName, out v) ? v : 0; }
        public static int touchCount { get { return cur.Length; } }
        public static Touch GetTouch(int index) { return cur[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    // Fetches http:// and file:// URLs on a worker thread.
    public class WWW : IDisposable
    {
        static WWW() { ServicePointManager.DefaultConnectionLimit = 64; }
        volatile bool done;
        long got, total = -1;
        byte[] data;
        string err;
        volatile HttpWebRequest req;

        public WWW(string url)
        {
            this.url = url;
            new Thread(Fetch) { IsBackground = true }.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public float progress
        {
            get { if (done) return 1; long t = Interlocked.Read(ref total); return t > 0 ? Math.Min(1f, (float)Interlocked.Read(ref got) / t) : 0; }
        }
        public byte[] bytes { get { return done ? data : null; } }
        public string text
        {
            get { var b = bytes; if (b == null) return null; int o = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, o, b.Length - o); }
        }
        public string error { get { return done ? err : null; } }
        public void Dispose() { var r = req; if (r != null && !done) try { r.Abort(); } catch (Exception) { } }

        void Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) data = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                {
                    var r = (HttpWebRequest)WebRequest.Create(url);
                    r.Proxy = null;
                    req = r;
                    using (var rs = (HttpWebResponse)r.GetResponse())
                    {
                        Interlocked.Exchange(ref total, rs.ContentLength);
                        data = Read(rs);
                    }
                }
            }
            catch (WebException e)
            {
                var r = e.Response as HttpWebResponse;
                err = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
                if (r != null) try { data = Read(r); } catch (Exception) { }
            }
            catch (Exception e) { err = e.Message; }
            if (data == null) data = new byte[0];
            done = true;
        }

        byte[] Read(WebResponse rs)
        {
            var ms = new MemoryStream();
            var buf = new byte[16384];
            int n;
            using (var s = rs.GetResponseStream())
                while ((n = s.Read(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); Interlocked.Add(ref got, n); }
            return ms.ToArray();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string cls;
        /// <summary>
        /// Only a log line is written and no Java object is created, while Unity builds a real Java
        /// object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { cls = className; Debug.Log("[android] new " + className + "(" + Args(args) + ")"); }
        public void Call(string methodName, params object[] args) { Debug.Log("[android] " + cls + "." + methodName + "(" + Args(args) + ")"); }
        public void Dispose() { }
        static string Args(object[] a) { return string.Join(", ", Array.ConvertAll(a ?? new object[0], x => "" + x)); }
    }
}
