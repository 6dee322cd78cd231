// Stand-in for Unity's UnityEngine assets: text, textures, sprites, audio clips, fonts, materials, shaders, meshes.
// The parameterless constructors make the blank placeholders that Resources gives for missing art.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset(byte[] bytes) { _bytes = bytes; }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

        public byte[] bytes { get { return _bytes; } }

        // UTF-8, without a leading byte-order mark.
        public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }

        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
        }

        /// <summary>
        /// SetPixel and Apply keep nothing in this stub, unlike Unity, which stores the pixel and
        /// uploads it on Apply.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Nothing is drawn: a transparent PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest))
                zlib.Write(new byte[height * (1 + width * 4)]); // each row: filter type 0, then its RGBA pixels
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; // bits per sample
            header[9] = 6; // RGBA
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(MemoryStream png, string type, byte[] data)
        {
            byte[] chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(chunk);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        public Sprite() : this(new Texture2D(), new Rect(0, 0, 64, 64)) { }

        Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            // The pivot, pixelsPerUnit, extrude and meshType arguments are ignored here, while
            // Unity keeps them in the sprite.
            return new Sprite(texture, rect);
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
    }

    public sealed class AudioClip : Object
    {
        // A placeholder clip lasts one second.
        public AudioClip() { length = 1f; }

        public float length { get; internal set; }
    }

    public sealed class Font : Object
    {
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This stub always returns a shader. Unity's Shader.Find returns null when no shader
            // has that name.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material() { color = Color.white; }
        public Material(Shader shader) : this() { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }
        public Color color { get; set; }

        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { object v; return _properties.TryGetValue(name, out v) ? (float)v : 0; }
        /// <summary>
        /// This stub always reports success and sets nothing up. Unity activates the pass for the
        /// next draw.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }

        // Nothing is lit: normals are not kept.
        public void RecalculateNormals() { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }
}
