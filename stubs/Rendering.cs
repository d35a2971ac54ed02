// Stand-in for the Unity engine's rendering, animation, effects, sound and web loading. Nothing is
// drawn or heard; each keeps the state that the scripts set, and textures keep real pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Scene.Objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformPoint(p);
            float f = 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((v.x * f / aspect / v.z + 1) / 2 * Screen.width, (v.y * f / v.z + 1) / 2 * Screen.height, v.z);
        }

        /// <summary>
        /// Does nothing here, so targetTexture keeps whatever pixels it has; in Unity, Render draws
        /// the camera's view into its target.
        /// </summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }
    public enum RenderTextureFormat { ARGB32, Default }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal Color[] pixels;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// format and mipChain are ignored: every texture keeps a full Color per pixel, even RGB24,
        /// which in Unity stores no alpha.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Reads from the active RenderTexture, or from the screen, which is blank here.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx >= width || dy >= height) continue;
                    pixels[dy * width + dx] = from != null && sx < from.width && sy < from.height ? from.pixels[sy * from.width + sx] : Color.black;
                }
        }

        public void Apply() { }

        /// <summary>A real PNG: 8-bit RGBA, rows from the top.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new List<byte>();
            header.AddRange(BigEndian(width));
            header.AddRange(BigEndian(height));
            header.AddRange(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
            s.Write(BigEndian(data.Length));
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian((int)~crc));
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public bool Create() => true;
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the target, scaled to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// A trigger stays set until overwritten here, and GetBool reads it; in Unity the animator
        /// clears a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>The clips that PlayOneShot has played, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        /// <summary>
        /// isPlaying turns true only when a clip is set and never turns false by itself, where in
        /// Unity it ends with the clip; PlayOneShot only records the clip and ignores volumeScale.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c, float volumeScale = 1) => OneShots.Add(c);
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }

    /// <summary>Reads a local path or file:// address at once.</summary>
    public class WWW
    {
        public byte[] bytes { get; }
        public bool isDone => true;

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else bytes = new byte[0];
        }

        public void Dispose() { }
    }
}
