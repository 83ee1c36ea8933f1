// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, a real hierarchy with local and world poses.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Self exists in this stub; Unity's Space also has World, which turns about the world
    /// axes.
    /// </summary>
    public enum Space { Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        internal Transform() { }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 position)
        {
            var v = lr * Vector3.Scale(ls, position) + lp;
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if (par != null) position = par.InverseTransformPoint(position);
            return Div(Quaternion.Inverse(lr) * (position - lp), ls);
        }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, par)) return;
            for (var t = parent; t != null; t = t.par)
                if (t == this) { Debug.LogError("Cannot make " + name + " a child of its own descendant"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            go.scn = root.go.scn;
            if (par != null) par.kids.Remove(this);
            par = parent;
            if (parent != null) parent.kids.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; ls = parent == null ? ws : Div(ws, parent.lossyScale); }
            Eng.SyncTree(go);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var p in n.Split('/'))
            {
                if (p.Length == 0) continue;
                Transform f = null;
                foreach (var k in t.kids) if (k.go.nm == p) { f = k; break; }
                if (f == null) return null;
                t = f;
            }
            return t;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) { Rot(Quaternion.Euler(eulers), relativeTo); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rot(Quaternion.Euler(xAngle, yAngle, zAngle), relativeTo); }
        void Rot(Quaternion q, Space s) { if (s == Space.Self) lr = lr * q; else rotation = q * rotation; }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // Swaps this plain Transform for a RectTransform with the same pose and place in the hierarchy.
        internal RectTransform ToRect()
        {
            var r = new RectTransform { go = go, lp = lp, lr = lr, ls = ls, par = par, kids = kids };
            foreach (var k in kids) k.par = r;
            if (par != null) par.kids[par.kids.IndexOf(this)] = r;
            go.comps[0] = r;
            dead = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// This RectTransform has no anchors, pivot or rect, and sizeDelta is only stored, while in
        /// Unity it combines with the anchors to give the rect.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// anchoredPosition is read and written as localPosition's x and y here; Unity measures it
        /// from the anchor reference point instead of the parent's origin.
        /// </summary>
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
    }
}
