// Stand-in for the Unity engine (UnityEngine.GameObject): components, name, tag, layer, active state
// through the hierarchy (OnEnable/OnDisable on change), Find, FindGameObjectWithTag, SendMessage, BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        Transform _transform;
        bool _activeSelf = true;
        internal bool _asset;      // loaded prefab (not in the scene, no lifecycle)
        internal bool _suspended;  // being cloned: lifecycle waits for ActivateTree
        string _tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool suspended)
        {
            this.name = name;
            _suspended = suspended;
            _asset = EngineHost.AssetMode > 0;
            _transform = new Transform();
            _transform.Attach(this);
            ComponentList.Add(_transform);
            if (!_asset) EngineHost.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is taken as the layer here, unlike Unity, which rejects a value outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as the tag here and null becomes Untagged, unlike Unity, which
        /// throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf) return false;
                var p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Reconcile();
        }

        internal void SetActiveSilently(bool value) { _activeSelf = value; }

        // Whether behaviours on this object live (awake, enabled, updated).
        internal bool IsLive { get { return !_asset && !_suspended && !_destroyed && activeInHierarchy; } }

        // Brings every behaviour in this tree to the state the active flags call for.
        internal void Reconcile()
        {
            if (_asset || _suspended || _destroyed) return;
            bool live = activeInHierarchy;
            foreach (var c in ComponentList.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) mb.Reconcile(live);
            foreach (var child in _transform.ChildrenSnapshot())
                child.gameObject.Reconcile();
        }

        internal void ActivateTree()
        {
            ClearSuspended();
            Reconcile();
        }

        void ClearSuspended()
        {
            _suspended = false;
            foreach (var child in _transform.ChildrenSnapshot()) child.gameObject.ClearSuspended();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = AddComponentSilently(type);
            if (c is MonoBehaviour mb) mb.Reconcile(IsLive);
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: can't add " + type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && r != type && GetComponent(r) == null && !r.IsAbstract) AddComponent(r);
            if (type == typeof(RectTransform)) return ReplaceTransform();
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.Attach(this);
            ComponentList.Add(c);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) throw new MissingMethodException("No parameterless constructor on " + type);
            try { ctor.Invoke(c, null); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            c.name = name;
            if (c is MonoBehaviour mb && !_asset) EngineHost.RegisterBehaviour(mb);
            return c;
        }

        RectTransform ReplaceTransform()
        {
            if (_transform is RectTransform rt0) return rt0;
            var rt = new RectTransform();
            rt.Attach(this);
            _transform.MoveTo(rt);
            ComponentList[ComponentList.IndexOf(_transform)] = rt;
            _transform._destroyed = true;
            _transform = rt;
            return rt;
        }

        internal void RemoveComponent(Component c) { ComponentList.Remove(c); }

        public T GetComponent<T>()
        {
            foreach (var c in ComponentList) if (c is T t && !c._destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in ComponentList) if (c is T t && !c._destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in _transform.ChildrenSnapshot())
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, typeof(T), includeInactive, list);
            var result = new T[list.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
            return result;
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.ComponentList) if (type.IsInstanceOfType(c) && !c._destroyed) list.Add(c);
            foreach (var child in go._transform.ChildrenSnapshot()) Collect(child.gameObject, type, includeInactive, list);
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in ComponentList.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed && Messages.Send(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(this, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.ComponentList.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed && Messages.Send(mb, methodName, parameter)) received = true;
            foreach (var child in go._transform.ChildrenSnapshot())
                if (Broadcast(child.gameObject, methodName, parameter)) received = true;
            return received;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                bool rooted = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (var go in EngineHost.SceneObjects())
                {
                    if (go.name != first || !go.activeInHierarchy) continue;
                    if (rooted && go.transform.parent != null) continue;
                    var t = rest == null ? go.transform : go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in EngineHost.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag nobody uses simply gives null here; Unity throws when the tag is not defined
            // in the project, and gives null only for a defined tag with no active object.
            foreach (var go in EngineHost.SceneObjects())
                if (go._tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        // ---- destroy ----
        internal override void DestroyNow()
        {
            if (_destroyed) return;
            var parent = _transform.parent;
            DestroyTree();
            if (parent != null) parent.RemoveChild(_transform);
        }

        void DestroyTree()
        {
            foreach (var c in ComponentList.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) mb.Dispose();
            foreach (var child in _transform.ChildrenSnapshot()) child.gameObject.DestroyTree();
            foreach (var c in ComponentList) c._destroyed = true;
            _destroyed = true;
            EngineHost.Unregister(this);
        }
    }
}
