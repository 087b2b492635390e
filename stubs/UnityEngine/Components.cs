// Stand-in for the Unity engine (components with nothing to draw or simulate): Animation, Animator,
// Collider, BoxCollider, Collider2D, Canvas, UnityEngine.UI.RawImage. They keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // Nothing animates here: a clip ends as soon as it starts.
        public bool isPlaying { get { return false; } }
        public bool Play() { return true; }
        public bool Play(string animation) { return true; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider { }

    public class Collider2D : Behaviour { }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RawImage : Behaviour
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }
}
