// Stand-in for the Unity engine's player loop (not a Unity type): the static EngineHost that the player
// program and the tests drive. Frame() runs one frame on a virtual clock; the scene's objects and
// behaviours are kept here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameStep = 0.05f;

        static readonly List<GameObject> _scene = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<(Object obj, double at)> _delayedDestroy = new List<(Object, double)>();
        static readonly HashSet<KeyCode> _pendingKeysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        internal static int AssetMode;

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        internal static void Register(GameObject go) { _scene.Add(go); }
        internal static void Unregister(GameObject go) { }
        internal static void RegisterBehaviour(MonoBehaviour mb) { _behaviours.Add(mb); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < _scene.Count; i++)
                if (!_scene[i]._destroyed) yield return _scene[i];
        }

        // The scene's root objects, in creation order.
        public static GameObject[] RootObjects
        {
            get
            {
                var roots = new List<GameObject>();
                foreach (var go in SceneObjects()) if (go.transform.parent == null) roots.Add(go);
                return roots.ToArray();
            }
        }

        internal static void QueueDestroy(Object obj) { if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj); }
        internal static void DestroyLater(Object obj, float t) { _delayedDestroy.Add((obj, Time.s_time + t)); }

        // One frame: time advances a fixed step; pending Starts; Update; coroutines;
        // LateUpdate; end-of-frame coroutines; the destroy queue; keys pressed for this frame are cleared.
        public static void Frame()
        {
            Time.Advance(FrameStep);
            KeysUp.Clear();
            KeysUp.UnionWith(_pendingKeysUp);
            _pendingKeysUp.Clear();

            foreach (var mb in _behaviours.ToArray())
                if (!mb._started && mb._onEnabled && !mb._destroyed) mb.RunStart();
            foreach (var mb in _behaviours.ToArray())
                if (mb._started && mb._onEnabled && !mb._destroyed) Messages.Call(mb, "Update");
            Coroutines.Tick(false);
            foreach (var mb in _behaviours.ToArray())
                if (mb._started && mb._onEnabled && !mb._destroyed) Messages.Call(mb, "LateUpdate");
            Coroutines.Tick(true);

            foreach (var d in _delayedDestroy.ToArray())
                if (Time.s_time >= d.at - 1e-6) { _delayedDestroy.Remove(d); QueueDestroy(d.obj); }
            while (_destroyQueue.Count > 0)
            {
                var batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var o in batch) if (!Object.IsNull(o)) o.DestroyNow();
            }
            KeysUp.Clear();
            _scene.RemoveAll(g => g._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
        }

        // Runs frames for this much virtual time.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        // Destroys every object and clears the stand-in's static state (for tests).
        public static void Reset()
        {
            TearDown();
            _scene.Clear();
            _behaviours.Clear();
            _destroyQueue.Clear();
            _delayedDestroy.Clear();
            _pendingKeysUp.Clear();
            KeysUp.Clear();
            Coroutines.Clear();
            Time.ResetClock();
            QuitRequested = false;
            Application.ResetState();
            PlayerPrefs.Unload();
            Resources.ClearCache();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        // OnApplicationPause(paused) to every live behaviour.
        public static void Pause(bool paused)
        {
            foreach (var mb in _behaviours.ToArray())
                if (mb._onEnabled && !mb._destroyed) Messages.Call(mb, "OnApplicationPause", paused);
        }

        // OnApplicationQuit to every live behaviour, then, as the engine does on quitting, the scene is torn down.
        public static void Quit()
        {
            foreach (var mb in _behaviours.ToArray())
                if (mb._onEnabled && !mb._destroyed) Messages.Call(mb, "OnApplicationQuit");
            TearDown();
        }

        // As a scene unload: every object is disabled first (OnDisable while all still exist), then destroyed.
        static void TearDown()
        {
            var roots = RootObjects;
            foreach (var go in roots)
            {
                try { go.SetActive(false); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var go in roots)
            {
                try { go.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Input.GetKeyUp(key) (and GetKeyDown/GetKey) is true during the next frame.
        public static void KeyUp(KeyCode key) { _pendingKeysUp.Add(key); }

        // Gives null GameObject/component fields of the object's behaviours blank placeholder children,
        // as Resources.Load does for prefabs. Call it before the object is activated.
        public static void FillPlaceholders(GameObject go)
        {
            Placeholders.Fill(go, 0);
            go.ActivateTree();
        }
    }
}
