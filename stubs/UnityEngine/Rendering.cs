// Stand-in for the Unity engine (UnityEngine): cameras, physics raycasts, renderers, materials, meshes, audio and video (nothing is drawn or heard).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture;

        /// <summary>
        /// Render does nothing in this stub; Unity's Camera.Render draws the scene for that camera
        /// at once.
        /// </summary>
        public void Render() { }

        public static Camera main
        {
            get
            {
                foreach (var g in Eng.all)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        var c = g.GetComponent<Camera>();
                        if (c != null && c.en) return c;
                    }
                return null;
            }
        }

        // A perspective ray through the screen point, starting on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float th = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), sw = Screen.width, sh = Screen.height;
            var d = transform.rotation * new Vector3((position.x / sw * 2 - 1) * th * sw / sh, (position.y / sh * 2 - 1) * th, 1);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }

    public struct RaycastHit
    {
        internal Collider c;
        internal float d;
        public Transform transform { get { return c != null ? c.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (var g in Eng.all)
                if (g.activeInHierarchy)
                    foreach (var c in g.comps)
                    {
                        var b = c as BoxCollider; float d;
                        // Only enabled BoxColliders are tested here; Unity's Physics.Raycast also
                        // hits sphere, capsule, mesh and other colliders.
                        if (b != null && b.enabled && b.Hit(ray, out d) && d <= maxDistance && (!any || d < hitInfo.d))
                        {
                            any = true;
                            hitInfo = new RaycastHit { c = b, d = d };
                        }
                    }
            return any;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // Slab test in the box's local space; rays starting inside the box do not hit it.
        internal bool Hit(Ray r, out float t)
        {
            var tr = transform;
            var o = tr.InverseTransformPoint(r.origin);
            var d = tr.InverseTransformPoint(r.origin + r.direction) - o;
            float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, C = { center.x, center.y, center.z }, S = { size.x, size.y, size.z };
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float a = C[i] - Math.Abs(S[i]) / 2, b = C[i] + Math.Abs(S[i]) / 2;
                if (Math.Abs(D[i]) < 1e-12f) { if (O[i] < a || O[i] > b) return false; continue; }
                float u = (a - O[i]) / D[i], v = (b - O[i]) / D[i];
                t0 = Math.Max(t0, Math.Min(u, v)); t1 = Math.Min(t1, Math.Max(u, v));
                if (t0 > t1) return false;
            }
            if (t0 < 0) return false;
            t = t0;
            return true;
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Find returns a new Shader for any name in this stub, unlike Unity, which gives null when
        /// no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { nm = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; nm = source.nm; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] Material inst;
        public Material material
        {
            get { if (inst == null) sharedMaterial = inst = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); return inst; }
            set { sharedMaterial = inst = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        public bool isReadable { get { return true; } }
        /// <summary>
        /// This mesh is always empty: triangles and vertexCount give fixed values and have no
        /// setters, unlike Unity's Mesh, which holds the geometry assigned to it.
        /// </summary>
        public int[] triangles { get { return new int[0]; } }
        public int vertexCount { get { return 0; } }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh = new Mesh();
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] float until = -1;
        public bool isPlaying { get { return Time.realtimeSinceStartup < until; } }
        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay)
        {
            if (Can(clip)) until = Time.realtimeSinceStartup + delay + clip.length;
        }
        public void Stop() { until = -1; }
        bool Can(AudioClip c)
        {
            if (c == null) return false;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return false; }
            Debug.Log("[audio] play " + c.name);
            return true;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
