// Stand-in for the Unity engine's rendering: cameras with the viewport maths of a perspective
// camera, renderers that send OnBecameVisible when they first come into the main camera's view,
// and plain placeholders for meshes, materials, lights, particle systems, text meshes, sprites and
// textures. Nothing is drawn: the screen is blank, and a texture read from it holds blank pixels
// that EncodeToPNG writes as a real PNG file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TransparencySortMode { Default, Orthographic }

    public class Camera : Behaviour
    {
        internal static List<Camera> cameras = new List<Camera>();

        /// <summary>
        /// Fixed at 60 degrees here, unlike Unity, where fieldOfView is a settable property that
        /// starts at 60.
        /// </summary>
        const float fieldOfView = 60;
        public TransparencySortMode transparencySortMode;

        internal override void Added() { cameras.Add(this); }
        internal override void Removed() { cameras.Remove(this); }

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in cameras)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        float HalfHeight(float distance) { return distance * (float)Math.Tan(fieldOfView * Math.PI / 360); }

        // z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * Screen.width / Screen.height;
            var local = new Vector3((position.x * 2 - 1) * w, (position.y * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        internal Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z), w = h * Screen.width / Screen.height;
            return new Vector3((local.x / w + 1) / 2, (local.y / h + 1) / 2, local.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }

        /// <summary>
        /// Only _Color is known here, so HasProperty is false for any other name and SetColor
        /// ignores it; Unity answers and sets by the properties of the material's shader.
        /// </summary>
        public bool HasProperty(string propertyName) { return propertyName == "_Color"; }

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
        }
    }

    public class Renderer : Component
    {
        internal static List<Renderer> renderers = new List<Renderer>();

        Material shared;
        [NonSerialized] bool ownsMaterial;
        [NonSerialized] bool seen;
        public bool enabled = true;

        internal override void Added() { renderers.Add(this); }
        internal override void Removed() { renderers.Remove(this); }

        // Reading it gives this renderer a copy of its own, as in the engine.
        public Material material
        {
            get
            {
                if (!ownsMaterial && shared != null)
                {
                    shared = new Material(shared);
                    ownsMaterial = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                ownsMaterial = false;
            }
        }

        internal static void CheckVisibility()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            foreach (Renderer r in renderers.ToArray())
            {
                if (r.seen || !r.enabled || r.destroyed || !r.gameObject.activeInHierarchy) continue;
                Vector3 v = cam.WorldToViewportPoint(r.transform.position);
                if (v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1)
                {
                    // seen is never reset, so each renderer gets OnBecameVisible at most once,
                    // judged by its transform position against the main camera alone; Unity sends
                    // it again after the renderer leaves and re-enters the view of any camera,
                    // judged by its bounds.
                    r.seen = true;
                    r.gameObject.Send("OnBecameVisible", null, false, false);
                }
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Both are empty here; Unity computes normals and tangents from the mesh.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class MeshFilter : Component
    {
        [NonSerialized] Mesh instance;

        public Mesh mesh
        {
            get
            {
                // Unity's mesh getter gives a copy of the shared mesh; here it is a new empty
                // mesh.
                if (instance == null) instance = new Mesh();
                return instance;
            }
        }
    }

    public enum LightShadows { None, Soft }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public LightShadows shadows = LightShadows.Soft;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        // The screen is blank, so the pixels read are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Array.Clear(pixels, 0, pixels.Length);
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * width * 3, width * 3);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public enum ParticleSystemStopAction { None, Disable }

    // Plays when its object becomes active, for `duration` seconds; with the Disable stop action its
    // object is turned off when it has played.
    public class ParticleSystem : Component
    {
        static List<ParticleSystem> playing = new List<ParticleSystem>();

        public float duration = 5;
        public ParticleSystemStopAction stopAction;
        [NonSerialized] float endTime;
        [NonSerialized] bool wasActive;
        EmissionModule emissionModule = new EmissionModule { enabled = true };

        public struct EmissionModule
        {
            public bool enabled;
        }

        /// <summary>
        /// Returns a copy, so setting enabled on it changes nothing here; in Unity the module
        /// struct writes through to its particle system.
        /// </summary>
        public EmissionModule emission { get { return emissionModule; } }

        internal override void Refresh(bool active)
        {
            if (active && !wasActive) Play();
            if (!active) playing.Remove(this);
            wasActive = active;
        }

        public void Play()
        {
            endTime = Time.time + duration;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop() { playing.Remove(this); }

        internal static void Tick()
        {
            foreach (ParticleSystem p in playing.ToArray())
            {
                if (p.destroyed)
                    playing.Remove(p);
                else if (Time.time >= p.endTime)
                {
                    playing.Remove(p);
                    if (p.stopAction == ParticleSystemStopAction.Disable) p.gameObject.SetActive(false);
                }
            }
        }

        internal static void Clear() { playing.Clear(); }
    }
}
