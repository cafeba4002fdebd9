// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): local pose, parent chain, children, paths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT != null ? parentT.TransformPoint(lp) : lp; }
            set { lp = parentT != null ? parentT.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentT != null ? parentT.rotation * lr : lr; }
            set { lr = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale => parentT != null ? Vector3.Scale(parentT.lossyScale, ls) : ls;
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lr * Vector3.Scale(ls, p) + lp;
            return parentT != null ? parentT.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((parentT != null ? parentT.InverseTransformPoint(p) : p) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Apply(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Apply(Quaternion.Euler(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Apply(Quaternion.AngleAxis(angle, axis), relativeTo);

        void Apply(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) lr = lr * q;
            else rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot become a child of its own child."); return; }
            bool wasLive = go.Live;
            Vector3 wp = position, wls = lossyScale;
            Quaternion wr = rotation;
            SceneData scene = go.Scene;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            else go.sceneField = scene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 pls = p != null ? p.lossyScale : Vector3.one;
                ls = new Vector3(Div(wls.x, pls.x), Div(wls.y, pls.y), Div(wls.z, pls.z));
            }
            Host.LiveChanged(go, wasLive);
        }

        // Direct children by name; "a/b" walks down.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) => Find(n);

        internal override void CopyFrom(Component source, Func<object, object> remap) { }

        internal void CopyPose(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

        internal void ReplaceWith(Transform nt)
        {
            nt.CopyPose(this);
            nt.parentT = parentT;
            nt.children = children;
            nt.awoken = awoken;
            nt.hierLive = hierLive;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = nt;
            foreach (Transform c in children) c.parentT = nt;
            nt.go = go;
            go.comps[0] = nt;
            Host.components.Add(nt);
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal RectTransform() { }

        /// <summary>
        /// Here anchoredPosition is just the x and y of localPosition, with no anchors or pivot
        /// involved; in Unity it is the pivot's offset from the anchor reference point, so the two
        /// agree only in particular layouts.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            sizeDelta = ((RectTransform)source).sizeDelta;
        }
    }
}
