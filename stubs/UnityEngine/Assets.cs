// Stand-in for the Unity engine (asset types): TextAsset, Texture, Texture2D, Sprite, Material, Font.
// Art is a blank object: nothing is drawn.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored here, unlike Unity, which uses them to build
        /// the texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Reads the size from a PNG or JPEG header; the pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
                return true;
            }
            // Data that is neither PNG nor JPEG still gives true here and keeps the old size,
            // unlike Unity, which returns false when it cannot load the data.
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored here, unlike Unity, which sets the sprite's area and
        /// pivot from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            var s = new Sprite { texture = texture };
            s.name = texture != null ? texture.name : "";
            return s;
        }

        // A blank sprite as art loads (Resources).
        internal static Sprite Blank(string name)
        {
            var tex = new Texture2D(2, 2) { name = name };
            var s = Create(tex, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        internal Material() { }
        public Texture mainTexture { get; set; }
        readonly System.Collections.Generic.Dictionary<string, Vector2> _scales = new System.Collections.Generic.Dictionary<string, Vector2>();
        public void SetTextureScale(string name, Vector2 scale) { _scales[name] = scale; }
    }

    public class Font : Object
    {
        internal Font() { }
    }
}
