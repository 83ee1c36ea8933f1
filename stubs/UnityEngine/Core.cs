// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, MonoBehaviour and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        internal int id = ++ids;
        internal string nm = "";
        internal bool dead, dying;

        public string name
        {
            get { var c = this as Component; return c != null && c.go != null ? c.go.nm : nm; }
            set { var c = this as Component; if (c != null && c.go != null) c.go.nm = value; else nm = value; }
        }

        internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++ids; o.nm = nm + "(Clone)"; return o; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { var x = o as Object; return (o == null || x != null) && this == x; }
        public override int GetHashCode() { return id; }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.dead; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an || bn) return (an || a.dead) && (bn || b.dead);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj, float t = 0f) { if (obj) Eng.later.Add(new Eng.Later { o = obj, at = Time.time + t }); }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Eng.Kill(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var c = target as Component; var g = c != null ? c.go : target as GameObject;
            if (g != null) g.transform.root.go.scn = Eng.Ddol;
        }
        public static Object Instantiate(Object original) { return Eng.Clone(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Eng.Clone(original, null); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>();
            foreach (var g in Eng.all)
                if (g.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(g)) l.Add(g);
                    foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
                }
            var a = (Object[])Array.CreateInstance(type, l.Count);
            l.CopyTo(a);
            return a;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool act = true;
        internal Eng.Scn scn;
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            nm = name;
            Eng.Attach(this, new Transform());
            scn = Eng.Target();
            Eng.all.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public bool activeSelf { get { return act; } }
        public bool activeInHierarchy
        {
            get
            {
                if (dead) return false;
                for (var t = transform; ; t = t.par)
                {
                    if (!t.go.act) return false;
                    if (t.par == null) return t.go.scn != Eng.Tpl;
                }
            }
        }

        public void SetActive(bool value) { if (act == value) return; act = value; Eng.SyncTree(this); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(transform) ? transform : transform.ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            Eng.Attach(this, c);
            var b = c as MonoBehaviour;
            if (b != null) Eng.Sync(b);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T) return (T)(object)c; return default(T); }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T) l.Add((T)(object)c); return l.ToArray(); }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Eng.Collect(transform, includeInactive, l, true); return l.ToArray(); }

        public static GameObject Find(string name)
        {
            var p = name.Split('/');
            foreach (var g in Eng.all)
            {
                if (g.nm != p[p.Length - 1] || !g.activeInHierarchy) continue;
                var t = g.transform.par; int i = p.Length - 2;
                for (; i >= 0; i--, t = t != null ? t.par : null)
                    if (p[i].Length == 0 && i == 0 ? t != null : t == null || t.go.nm != p[i]) break;
                if (i < 0) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        public bool enabled
        {
            get { return en; }
            set { if (en == value) return; en = value; var b = this as MonoBehaviour; if (b != null) Eng.Sync(b); }
        }
        public bool isActiveAndEnabled { get { return en && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started, queued, busy;
        internal List<Coroutine> cos;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (dead || go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            (cos ?? (cos = new List<Coroutine>())).Add(c);
            Eng.cos.Add(c);
            c.Step();
            return c;
        }
        public void StopAllCoroutines() { if (cos != null) foreach (var c in cos.ToArray()) c.Finish(); }

        public void Invoke(string methodName, float time) { Eng.invokes.Add(new Eng.Inv { b = this, m = methodName, at = Time.time + time }); }
        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// Only declared here: AddComponent never checks it and adds a second instance, where Unity
    /// refuses and logs an error.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    // The engine's bookkeeping: every object, scenes, message dispatch, waking, destroying and cloning.
    static class Eng
    {
        internal class Scn { internal string name; }
        internal class Inv { internal MonoBehaviour b; internal string m; internal float at; }
        internal class Later { internal Object o; internal float at; }
        internal static readonly Scn Tpl = new Scn(), Ddol = new Scn();
        internal static List<Scn> scenes = new List<Scn>(), building = new List<Scn>();
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<MonoBehaviour> behs = new List<MonoBehaviour>(), startQ = new List<MonoBehaviour>();
        internal static List<Coroutine> cos = new List<Coroutine>();
        internal static List<Inv> invokes = new List<Inv>();
        internal static List<Later> later = new List<Later>();
        internal static Dictionary<string, GameObject> tpls = new Dictionary<string, GameObject>();
        internal static int suspend;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> msgs = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static Scn Target() { return building.Count > 0 ? building[building.Count - 1] : scenes.Count > 0 ? scenes[0] : null; }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g; g.comps.Add(c);
            var b = c as MonoBehaviour;
            if (b != null) behs.Add(b);
        }

        internal static MethodInfo Msg(Type t, string n)
        {
            lock (msgs)
            {
                Dictionary<string, MethodInfo> d; MethodInfo m = null;
                if (!msgs.TryGetValue(t, out d)) msgs[t] = d = new Dictionary<string, MethodInfo>();
                if (d.TryGetValue(n, out m)) return m;
                for (var c = t; m == null && c != null && c != typeof(MonoBehaviour); c = c.BaseType)
                    foreach (var x in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (x.Name == n) { m = x; break; }
                return d[n] = m;
            }
        }

        internal static void Call(MonoBehaviour b, string n, params object[] a)
        {
            var m = Msg(b.GetType(), n);
            if (m == null) return;
            try
            {
                var e = m.Invoke(b, m.GetParameters().Length == 0 ? null : a) as IEnumerator;
                if (e != null) b.StartCoroutine(e);
            }
            catch (Exception x) { Debug.LogError((x is TargetInvocationException ? x.InnerException : x).ToString()); }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
        internal static void Sync(MonoBehaviour b)
        {
            if (suspend > 0 || b.dead || b.busy || b.go == null) return;
            bool act = b.go.activeInHierarchy;
            if (!act) b.StopAllCoroutines();
            if (act && !b.awoken)
            {
                b.awoken = b.busy = true;
                Call(b, "Awake");
                b.busy = false;
                if (b.dead) return;
                act = b.go.activeInHierarchy;
            }
            bool live = act && b.en;
            if (live && !b.on)
            {
                b.on = true;
                if (!b.started && !b.queued) { b.queued = true; startQ.Add(b); }
                Call(b, "OnEnable");
            }
            else if (!live && b.on) { b.on = false; Call(b, "OnDisable"); }
        }

        internal static void SyncTree(GameObject g)
        {
            if (suspend > 0 || g.dead) return;
            foreach (var c in g.comps.ToArray()) { var b = c as MonoBehaviour; if (b != null) Sync(b); }
            foreach (var t in g.transform.kids.ToArray()) SyncTree(t.go);
        }

        internal static void SyncAll() { foreach (var g in all.ToArray()) if (g.transform.par == null) SyncTree(g); }

        internal static void Collect<T>(Transform t, bool inc, List<T> l, bool top)
        {
            if (!inc && !(top ? t.go.activeInHierarchy : t.go.act)) return;
            foreach (var c in t.go.comps) if (c is T) l.Add((T)(object)c);
            foreach (var k in t.kids) Collect(k, inc, l, false);
        }

        static void Tree(GameObject g, List<GameObject> l) { l.Add(g); foreach (var k in g.transform.kids) Tree(k.go, l); }

        static void Bye(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            b.StopAllCoroutines();
            if (b.on) { b.on = false; Call(b, "OnDisable"); }
            if (b.awoken) Call(b, "OnDestroy");
        }

        internal static void Kill(Object o)
        {
            // Destroying a Transform is ignored here without a message, whereas Unity logs an
            // error and leaves the Transform in place.
            if (!o || o.dying || o is Transform) return;
            var g = o as GameObject;
            if (g == null)
            {
                o.dying = true;
                var c = o as Component;
                if (c != null) { Bye(c); if (c.go != null) c.go.comps.Remove(c); }
                o.dead = true;
                return;
            }
            var l = new List<GameObject>();
            Tree(g, l);
            foreach (var x in l) { x.dying = true; foreach (var c in x.comps) c.dying = true; }
            foreach (var x in l) foreach (var c in x.comps.ToArray()) Bye(c);
            foreach (var x in l) { x.dead = true; foreach (var c in x.comps) c.dead = true; all.Remove(x); }
            var t = g.transform;
            if (t.par != null) { t.par.kids.Remove(t); t.par = null; }
        }

        internal static void Build(string name)
        {
            Action f;
            if (!SceneManagement.SceneManager.builders.TryGetValue(name, out f))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            var s = new Scn { name = name };
            scenes.Add(s); building.Add(s); suspend++;
            try { f(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
            finally { building.Remove(s); if (--suspend == 0) SyncAll(); }
        }

        internal static bool Unload(string name)
        {
            var s = scenes.Find(x => x.name == name);
            if (s == null) return false;
            scenes.Remove(s);
            foreach (var g in all.ToArray()) if (g.transform.par == null && g.scn == s) Kill(g);
            return true;
        }

        internal static GameObject Template(string key)
        {
            GameObject g; Func<GameObject> f;
            if (tpls.TryGetValue(key, out g) && g) return g;
            if (!Resources.builders.TryGetValue(key, out f)) return null;
            building.Add(Tpl);
            try { g = f(); }
            catch (Exception e) { Debug.LogError(e.ToString()); g = null; }
            finally { building.RemoveAt(building.Count - 1); }
            if (g == null) return null;
            g.transform.root.go.scn = Tpl;
            return tpls[key] = g;
        }

        internal static Object Blank(Type t, string name)
        {
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return null;
            try { var o = (Object)Activator.CreateInstance(t, true); o.nm = name; return o; }
            catch (Exception) { return null; }
        }

        internal static Object Clone(Object o, Transform parent)
        {
            if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = o as Component;
            var g = comp != null ? comp.go : o as GameObject;
            if (g == null) return o.Copy();
            var map = new Dictionary<Object, Object>();
            GameObject r = null;
            suspend++;
            try
            {
                r = Dup(g, map);
                r.nm = g.nm + "(Clone)";
                foreach (var kv in map) CopyFields(kv.Key, kv.Value, map);
                if (parent != null) r.transform.SetParent(parent, false);
            }
            finally { if (--suspend == 0 && r != null) SyncTree(r); }
            return comp != null ? map[comp] : r;
        }

        static GameObject Dup(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.nm) { tag = s.tag, act = s.act };
            map[s] = d;
            foreach (var c in s.comps)
            {
                Component n;
                var st = c as Transform;
                if (st != null)
                {
                    n = st is RectTransform ? d.transform.ToRect() : d.transform;
                    var nt = (Transform)n; nt.lp = st.lp; nt.lr = st.lr; nt.ls = st.ls;
                }
                else { n = (Component)Activator.CreateInstance(c.GetType(), true); Attach(d, n); }
                var b = c as Behaviour;
                if (b != null) ((Behaviour)n).en = b.en;
                map[c] = n;
            }
            foreach (var k in s.transform.kids) Dup(k.go, map).transform.SetParent(d.transform, false);
            return d;
        }

        static void CopyFields(Object s, Object d, Dictionary<Object, Object> map)
        {
            if (s is GameObject) return;
            // Every instance field declared below the engine base classes is copied, including
            // private fields without SerializeField, whereas Unity's Instantiate copies only
            // serialized fields; UnityEvent fields are skipped here, though Unity copies their
            // persistent listeners.
            for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(s);
                    if (f.IsNotSerialized || v is Delegate || v is IDictionary || v is Events.UnityEventBase) continue;
                    f.SetValue(d, Map(v, map));
                }
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object; Object m;
            if (o != null) return map.TryGetValue(o, out m) ? m : o;
            var a = v as Array;
            if (a != null && a.Rank == 1)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Map(n.GetValue(i), map), i);
                return n;
            }
            if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in (IList)v) n.Add(Map(x, map));
                return n;
            }
            // Instances of plain classes are returned as they are, so a clone shares them with its
            // source, while Unity gives each clone its own copy of a serializable class field.
            return v;
        }
    }
}
