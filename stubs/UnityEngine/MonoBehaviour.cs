// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): lifecycle messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy...) found by reflection, coroutines; and the message
// dispatch used by SendMessage.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _onEnabled, _started;

        // Brings this behaviour to the state the object's activity and `enabled` call for.
        internal void Reconcile(bool live)
        {
            if (_destroyed) return;
            if (live && !_awoken)
            {
                _awoken = true;
                Messages.Call(this, "Awake");
                if (_destroyed) return;
                live = gameObject.IsLive;
            }
            bool want = live && enabled && _awoken;
            if (want && !_onEnabled)
            {
                _onEnabled = true;
                Messages.Call(this, "OnEnable");
            }
            else if (!want && _onEnabled)
            {
                _onEnabled = false;
                Messages.Call(this, "OnDisable");
            }
            if (!live && !_destroyed && gameObject != null && !gameObject.IsLive) Coroutines.StopAll(this);
        }

        internal void Dispose()
        {
            if (_destroyed) return;
            if (_onEnabled) { _onEnabled = false; Messages.Call(this, "OnDisable"); }
            Coroutines.StopAll(this);
            if (_awoken) Messages.Call(this, "OnDestroy");
            _destroyed = true;
        }

        internal void RunStart()
        {
            _started = true;
            var result = Messages.Call(this, "Start");
            if (result is IEnumerator routine && !_destroyed) StartCoroutine(routine);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    // Finds and calls a behaviour's message methods by name (public or private, inherited too).
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            return _cache.GetOrAdd((type, name, argCount), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.ContainsGenericParameters) return m;
                return null;
            });
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name, 0) != null; }

        // Calls a no-argument message; returns what it returned. Exceptions are logged, as Unity does.
        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            return Invoke(m, mb, null);
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name, 1);
            if (m == null) return false;
            Invoke(m, mb, new[] { arg });
            return true;
        }

        // SendMessage: a method of that name with one parameter taking the value, or none.
        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            var m1 = Find(mb.GetType(), name, 1);
            var m0 = Find(mb.GetType(), name, 0);
            if (m1 != null && (value == null ? true : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)) && (value != null || m0 == null))
            {
                var p = m1.GetParameters()[0].ParameterType;
                object arg = value ?? (p.IsValueType ? Activator.CreateInstance(p) : null);
                Invoke(m1, mb, new[] { arg });
                return true;
            }
            if (m0 != null) { Invoke(m0, mb, null); return true; }
            if (m1 != null)
            {
                Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the argument " + value + " doesn't fit");
                return true;
            }
            return false;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
    }
}
