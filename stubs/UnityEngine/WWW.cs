// Stand-in for Unity's WWW download, serving the promotion server's files from a local folder
// (env PIECEPUZZLE_PROMO, default "Promotion" beside the program): the URL path after the host names the file.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string _path;
        private readonly int _startFrame;
        private byte[] _bytes;

        public WWW(string url)
        {
            _startFrame = Time.frameCount;
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                var folder = Environment.GetEnvironmentVariable("PIECEPUZZLE_PROMO");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(AppContext.BaseDirectory, "Promotion");
                // Only the URL path names the file; the host, query and fragment are ignored,
                // unlike Unity, which downloads from the host.
                _path = Path.Combine(folder, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            }
        }

        // done one frame after it was made
        public bool isDone => Time.frameCount > _startFrame;
        public override bool keepWaiting => !isDone;

        public byte[] bytes
        {
            get
            {
                if (!isDone) return Array.Empty<byte>();
                if (_bytes == null) _bytes = _path != null && File.Exists(_path) ? File.ReadAllBytes(_path) : Array.Empty<byte>();
                return _bytes;
            }
        }

        public int bytesDownloaded => bytes.Length;
        public string error => isDone && (_path == null || !File.Exists(_path)) ? "404" : null;
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        // frees what was read
        public void Dispose() { _bytes = null; }
    }
}
