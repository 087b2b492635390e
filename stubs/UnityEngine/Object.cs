// Stand-in for the Unity engine (UnityEngine.Object): name, Unity's null semantics for destroyed objects,
// Instantiate (deep clone of a hierarchy with references remapped), Destroy, DestroyImmediate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override int GetHashCode() { return _id; }
        public override bool Equals(object other) { return other is Object o ? ReferenceEquals(this, o) : (other == null && _destroyed); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

        static Object Clone(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Plain assets (Sprite, Texture2D, TextAsset...): a shallow copy is all the game needs.
                var copy = (Object)CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) Serialization.CopyFields(c, (Component)pair.Value, map);
            clone.ActivateTree();
            if (original is GameObject) return clone;
            return map[original];
        }

        static object CloneAsset(Object o)
        {
            var m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return m.Invoke(o, null);
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveSilently(src.activeSelf);
            if (src.transform is RectTransform) go.AddComponentSilently(typeof(RectTransform));
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyTo(go.transform);
            foreach (var c in src.ComponentList)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentSilently(c.GetType());
                map[c] = copy;
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                var child = CloneTree(src.transform.GetChild(i).gameObject, map);
                child.transform.SetParentSilently(go.transform);
            }
            return go;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (t > 0f) { EngineHost.DestroyLater(obj, t); return; }
            EngineHost.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (IsAsset(obj) && !allowDestroyingAssets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            obj.DestroyNow();
        }

        static bool IsAsset(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            return go != null && go._asset;
        }

        internal virtual void DestroyNow() { _destroyed = true; }

        public static void DontDestroyOnLoad(Object target) { }
    }
}
