// Stand-in for the Unity engine (UnityEngine.WWW): reads local files (file:// URLs and plain paths) at once;
// http(s) fails with "no internet", as on this machine.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly byte[] _bytes = Array.Empty<byte>();

        public WWW(string url)
        {
            string path = url ?? "";
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                error = "no internet";
                return;
            }
            if (path.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) path = path.Substring(4);
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(path.Substring("file://".Length));
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Couldn't open file " + path;
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached: each call reads the URL afresh, while
        /// Unity keeps a versioned cache of downloaded bundles.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public void Dispose() { }
    }
}
