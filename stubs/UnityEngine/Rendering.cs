// Stand-in for Unity's rendering assets: meshes, materials, sprites and textures that keep their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, ARGB32 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Material : Object
    {
        internal Material() { }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0, 0, 0, 0);
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = Array.Empty<Vector3>();

        /// <summary>
        /// These plain fields share the array that is assigned, unlike Unity's uv and triangles
        /// properties, which copy on get and set.
        /// </summary>
        public Vector2[] uv = Array.Empty<Vector2>();
        public int[] triangles = Array.Empty<int>();
        public Bounds bounds { get; private set; }

        // setting the vertices recalculates the bounds, as Unity does
        public Vector3[] vertices
        {
            // The stored array itself is returned, so writing into it changes the mesh without
            // recomputing bounds, unlike Unity, which returns a fresh copy on each read.
            get => _vertices;
            set
            {
                _vertices = value;
                if (value.Length == 0) { bounds = new Bounds(); return; }
                Vector3 min = value[0], max = value[0];
                foreach (var v in value)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
                bounds = new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Unity copies the shared mesh on first read of .mesh; here both name the same mesh
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class MeshRenderer : Behaviour
    {
        private readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.colors.Clear();
            foreach (var kv in _block.colors) properties.colors[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block.colors.Clear();
            foreach (var kv in properties.colors) _block.colors[kv.Key] = kv.Value;
        }
    }

    public class Sprite : Object
    {
        // a placeholder loaded from Resources is a blank 100x100 sprite pivoted at its centre
        internal Sprite()
        {
            rect = new Rect(0, 0, 100, 100);
            pivot = new Vector2(50, 50);
        }

        public Rect rect { get; private set; }
        // in pixels from the rect's bottom-left, as Unity reports it
        public Vector2 pivot { get; private set; }
        public Texture2D texture { get; private set; }

        /// <summary>
        /// pixelsPerUnit is ignored because this stub keeps no such value, unlike Unity, whose
        /// sprite sizes depend on it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size) };
        }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public int anisoLevel = 1;
        public FilterMode filterMode = FilterMode.Bilinear;
        internal TextureFormat format;

        internal Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        // nothing is rendered, so the read pixels stay blank
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        // takes the size from a PNG header; other data gives Unity's 8x8 error texture
        public bool LoadImage(byte[] data)
        {
            var isPng = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = isPng ? ReadInt(data, 16) : 8;
            height = isPng ? ReadInt(data, 20) : 8;
            format = TextureFormat.ARGB32;
            return isPng;
        }

        private static int ReadInt(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
    }

    public static class ImageConversion
    {
        // a real PNG of the texture's size; its pixels are blank (white)
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var channels = tex.format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new byte[(tex.width * channels + 1) * tex.height];
            for (var i = 0; i < raw.Length; i++)
            {
                raw[i] = i % (tex.width * channels + 1) == 0 ? (byte)0 : (byte)255;
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, tex.width);
            WriteInt(ihdr, 4, tex.height);
            ihdr[8] = 8;
            ihdr[9] = (byte)(channels == 3 ? 2 : 6);
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (var i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            WriteInt(chunk, data.Length + 8, (int)Crc32(chunk, 4, data.Length + 4));
            s.Write(chunk, 0, chunk.Length);
        }

        private static void WriteInt(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        private static uint Crc32(byte[] b, int start, int count)
        {
            var crc = 0xFFFFFFFFu;
            for (var i = start; i < start + count; i++)
            {
                crc ^= b[i];
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
