// Stand-in for the Unity engine: textures (real pixels, PNG/JPG encoding), sprites, materials,
// shaders, meshes, renderers, cameras (projection and viewport math) and GL. Nothing is drawn:
// the screen is black.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RFloat = 18, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        static int nextNativeId = 1;
        [NonSerialized] int nativeId;
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
        public float mipMapBias;
        /// <summary>
        /// The ID comes from a counter shared by all textures and is handed out on the first call.
        /// It is a small sequential number here, not a graphics-API handle as in Unity.
        /// GetNativeTexturePtr only wraps that number as a pointer. A cloned texture gets a fresh
        /// ID.
        /// </summary>
        public int GetNativeTextureID() { if (nativeId == 0) nativeId = nextNativeId++; return nativeId; }
        public IntPtr GetNativeTexturePtr() => new IntPtr(GetNativeTextureID());
        internal override Object CloneAsset() { var t = (Texture)base.CloneAsset(); t.nativeId = 0; return t; }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always 1 here, even when a constructor asked for mipmaps; Unity would report the full
        /// chain of levels. The mipmap and linear arguments are ignored.
        /// </summary>
        public int mipmapCount => 1;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Init(width, height, format); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        void Init(int w, int h, TextureFormat f) { m_Width = Math.Max(w, 0); m_Height = Math.Max(h, 0); format = f; pixels = new Color32[m_Width * m_Height]; }

        public override int width { get => m_Width; set => throw new InvalidOperationException("Texture2D.width is read-only"); }
        public override int height { get => m_Height; set => throw new InvalidOperationException("Texture2D.height is read-only"); }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, whatever wrapMode says, while Unity
        /// repeats them under Repeat. For example, on a 4-wide texture, x = 5 reads column 3 here
        /// but column 1 in Unity.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, m_Height - 1) * m_Width + Math.Clamp(x, 0, m_Width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = c; }
        public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = pixels[(y + j) * m_Width + x + i];
            return result;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: the array is too small");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("SetPixels32: the array is too small");
            Array.Copy(colors, pixels, pixels.Length);
        }

        static int BytesPerPixel(TextureFormat f) => f == TextureFormat.Alpha8 ? 1 : f == TextureFormat.RGB24 ? 3 : 4;
        public void LoadRawTextureData(byte[] data)
        {
            int bpp = BytesPerPixel(format);
            for (int i = 0; i < pixels.Length && (i + 1) * bpp <= data.Length; i++)
            {
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: pixels[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.RGB24: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
            }
        }
        public void LoadRawTextureData(IntPtr data, int size)
        {
            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            LoadRawTextureData(bytes);
        }
        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel(format);
            var data = new byte[pixels.Length * bpp];
            for (int i = 0; i < pixels.Length; i++)
            {
                var p = pixels[i]; int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = p.a; break;
                    case TextureFormat.RGB24: data[o] = p.r; data[o + 1] = p.g; data[o + 2] = p.b; break;
                    case TextureFormat.ARGB32: data[o] = p.a; data[o + 1] = p.r; data[o + 2] = p.g; data[o + 3] = p.b; break;
                    case TextureFormat.BGRA32: data[o] = p.b; data[o + 1] = p.g; data[o + 2] = p.r; data[o + 3] = p.a; break;
                    default: data[o] = p.r; data[o + 1] = p.g; data[o + 2] = p.b; data[o + 3] = p.a; break;
                }
            }
            return data;
        }

        /// <summary>
        /// These overloads do nothing, because pixels live only in the managed array and writes
        /// show at once. makeNoLongerReadable leaves the texture readable here, while Unity drops
        /// the CPU copy and then refuses GetPixels.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { Init(width, height, format); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format); return true; }
        // As on a GPU with DXT: RGB24 becomes DXT1, the rest DXT5; EncodeToPNG then refuses it, as Unity does.
        public void Compress(bool highQuality) { format = format == TextureFormat.RGB24 ? TextureFormat.DXT1 : TextureFormat.DXT5; }

        // The screen is black: nothing is rendered here.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color32(0, 0, 0, 255));
        }

        // Unity's rows run bottom-up, image files top-down.
        byte[] TopDown(int channels)
        {
            var data = new byte[m_Width * m_Height * channels];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var p = pixels[(m_Height - 1 - y) * m_Width + x]; int o = (y * m_Width + x) * channels;
                    data[o] = p.r; data[o + 1] = p.g; data[o + 2] = p.b;
                    if (channels == 4) data[o + 3] = p.a;
                }
            return data;
        }
        public byte[] EncodeToPNG()
        {
            if (format == TextureFormat.DXT1 || format == TextureFormat.DXT5) throw new ArgumentException("Unsupported texture format - needs to be ARGB32, RGBA32, RGB24 or Alpha8");
            bool rgb = format == TextureFormat.RGB24;
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDown(rgb ? 3 : 4), m_Width, m_Height, rgb ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDown(3), m_Width, m_Height, ColorComponents.RedGreenBlue, ms, quality);
                return ms.ToArray();
            }
        }
        // No decoder here: the size is read from the PNG or JPEG header and the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            Init(w, h, TextureFormat.RGBA32);
            return true;
        }
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
                for (int i = 2; i + 8 < d.Length;)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; return true; }
                    i += 2 + len;
                }
            return false;
        }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.pixels = (Color32[])pixels.Clone(); return t; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader here, made once and returned again for the same name. Unity's
        /// Shader.Find gives null for an unknown name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector4> values = new Dictionary<string, Vector4>();   // floats, colours, vectors, texture scale/offset
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { CopyFrom(source); name = source.name; }
        void CopyFrom(Material m) { shader = m.shader; renderQueue = m.renderQueue; textures = new Dictionary<string, Texture>(m.textures); values = new Dictionary<string, Vector4>(m.values); }
        internal override Object CloneAsset() { var c = (Material)base.CloneAsset(); c.CopyFrom(this); return c; }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        Vector4 Get(string key, Vector4 fallback) => values.TryGetValue(key, out var v) ? v : fallback;
        /// <summary>
        /// This is true only for names set on this material or copied into it. Unity answers from
        /// the shader's declared properties.
        /// </summary>
        public bool HasProperty(string name) => textures.ContainsKey(name) || values.ContainsKey(name);
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) => values[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", new Vector4(1, 1, 0, 0));
        public void SetTextureOffset(string name, Vector2 value) => values[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector4.zero);
        public void SetFloat(string name, float value) => values[name] = new Vector4(value, 0, 0, 0);
        public float GetFloat(string name) => Get(name, Vector4.zero).x;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => Get(name, new Vector4(1, 1, 1, 1));
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These arrays are public fields shared by reference, so writing into mesh.vertices[i]
        /// changes the mesh here. Unity's getters return a copy that must be assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public int vertexCount => vertices.Length;
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
        public void Optimize() { }
        public void MarkDynamic() { }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// This gives the shared mesh itself, while Unity makes a private copy the first time mesh
        /// is read.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        /// <summary>
        /// No per-renderer copy is made, unlike Unity on first access. Setting a colour through
        /// material or materials here changes every renderer sharing that material.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value ?? new Material[0]; }
        /// <summary>
        /// Unity also requires the renderer to be seen by some camera, which never happens here
        /// since nothing is rendered.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }
    public class MeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        float? m_Aspect;
        Matrix4x4? m_Projection, m_WorldToCamera;

        public static Camera current { get; internal set; }
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera") { var c = go.GetComponent<Camera>(); if (c != null && c.isActiveAndEnabled) return c; }
                return null;
            }
        }
        public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled);

        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
            set => m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1f); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = null;
        public Matrix4x4 projectionMatrix
        {
            get => m_Projection ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => m_Projection = value;
        }
        public void ResetProjectionMatrix() => m_Projection = null;
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_WorldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => m_WorldToCamera = value;
        }
        public void ResetWorldToCameraMatrix() => m_WorldToCamera = null;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public void Render() { }

        // A point in camera space (looking down -z) at viewport (x, y) and distance z.
        Vector3 ViewportToCamera(Vector3 v, out Vector3 near, out Vector3 far)
        {
            var inv = projectionMatrix.inverse;
            near = inv.MultiplyPoint(new Vector3(2f * v.x - 1f, 2f * v.y - 1f, -1f));
            far = inv.MultiplyPoint(new Vector3(2f * v.x - 1f, 2f * v.y - 1f, 1f));
            Vector3 dir = far - near;
            float t = Math.Abs(dir.z) > 1e-12f ? (-v.z - near.z) / dir.z : 0f;
            return near + dir * t;
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) => cameraToWorldMatrix.MultiplyPoint(ViewportToCamera(position, out _, out _));
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            ViewportToCamera(position, out var near, out var far);
            var c2w = cameraToWorldMatrix;
            Vector3 a = c2w.MultiplyPoint(near), b = c2w.MultiplyPoint(far);
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = Math.Abs(clip.w) > 1e-12f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
    }

    public static class GL
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void RenderEventFunc(int eventId);

        // Calls the native render-event function straight away (there is no render thread here).
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            if (callback == IntPtr.Zero) return;
            Marshal.GetDelegateForFunctionPointer<RenderEventFunc>(callback)(eventID);
        }
        public static bool invertCulling { get; set; }
        public static void SetRevertBackfacing(bool revertBackFaces) => invertCulling = revertBackFaces;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
