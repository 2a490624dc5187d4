// Stand-in for the Unity engine: Resources (files in the host's Resources folders), TextAsset,
// AssetBundle (a bundle file is a text file listing its asset names, one a line), and WWW/WWWForm
// doing real transfers on a background thread (http(s) through HttpClient, file:// from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public byte[] bytes => data;
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly List<string> folders = new List<string>();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() => cache.Clear();

        static string FindFile(string path)
        {
            foreach (var root in folders)
            {
                string full = Path.Combine(root, path.Replace('\\', '/'));
                string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.GetFiles(dir, stem + ".*"))
                    if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
                if (File.Exists(full)) return full;
            }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            if (cache.TryGetValue((path, type), out var hit) && !Object.IsNull(hit)) return hit;
            string file = FindFile(path);
            if (file == null) return null;
            var asset = MakeAsset(type, Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file), Path.GetExtension(file).ToLowerInvariant());
            if (asset != null && !type.IsInstanceOfType(asset)) return null;
            if (asset != null) cache[(path, type)] = asset;
            return asset;
        }

        // Makes an asset of the asked type (or, for Object, of the kind the file extension says).
        internal static Object MakeAsset(Type type, string name, byte[] bytes, string ext)
        {
            if (type == typeof(Object))
            {
                switch (ext)
                {
                    case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".bmp": case ".gif": type = typeof(Texture2D); break;
                    case ".mp3": case ".wav": case ".ogg": case ".aif": case ".aiff": type = typeof(AudioClip); break;
                    case ".mat": type = typeof(Material); break;
                    case ".prefab": case ".fbx": case ".obj": type = typeof(GameObject); break;
                    default: type = typeof(TextAsset); break;
                }
            }
            if (type == typeof(TextAsset)) return new TextAsset(bytes, name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return BlankTexture(name, bytes);
            if (type == typeof(Sprite))
            {
                var tex = BlankTexture(name, bytes);
                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }
            if (type == typeof(AudioClip)) return new AudioClip(name, WavLength(bytes));
            // Every material gets the Standard shader and takes only its name from the file,
            // whereas Unity loads the saved material with its own shader and properties.
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(GameObject)) return GameObject.NewAsset(name);
            if (type == typeof(Shader)) return Shader.Find(name);
            return null;
        }
        /// <summary>
        /// Images become a blank texture sized from the file's header, or 2x2 when the size can't
        /// be read, and none of the file's pixels are loaded into it, whereas Unity imports the
        /// image itself.
        /// </summary>
        static Texture2D BlankTexture(string name, byte[] bytes)
        {
            if (!Texture2D.ImageSize(bytes, out int w, out int h)) w = h = 2;
            return new Texture2D(w, h) { name = name };
        }
        /// <summary>
        /// The clip length is estimated as the bytes after a 44-byte WAV header divided by the byte
        /// rate at offset 28: an 88,244-byte file at 88,200 bytes a second gives 1 s. A file not
        /// starting with RIFF, such as mp3 or ogg, gives 0, while Unity decodes the audio for its
        /// real length.
        /// </summary>
        static float WavLength(byte[] b)
        {
            if (b == null || b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0f;
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate > 0 ? (b.Length - 44) / (float)byteRate : 0f;
        }

        /// <summary>
        /// Both unload calls do nothing here and leave the Load cache as it is, so later loads
        /// return the same objects, whereas Unity frees the unused or named assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Done = true };
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets => asset != null ? new[] { asset } : new Object[0];
    }

    public sealed class AssetBundle : Object
    {
        readonly string[] names;
        AssetBundle(string[] names) { this.names = names; }

        static AssetBundle FromText(string text)
        {
            var list = new List<string>();
            foreach (var line in text.Split('\n')) if (line.Trim().Length > 0) list.Add(line.Trim());
            return new AssetBundle(list.ToArray());
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : FromText(Encoding.UTF8.GetString(binary));
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => LoadFromMemory(binary);
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? FromText(File.ReadAllText(path)) : null;
        public static AssetBundle CreateFromFile(string path) => LoadFromFile(path);

        public string[] GetAllAssetNames() => (string[])names.Clone();
        public bool Contains(string name) => Find(name) != null;
        string Find(string name)
        {
            foreach (var n in names)
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase)) return n;
            return null;
        }
        public Object mainAsset => names.Length > 0 ? LoadAsset(names[0]) : null;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(GameObject));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            string n = Find(name);
            if (n == null) return null;
            // Assets are made from the name alone with empty bytes, so an audio clip has length 0,
            // and a null or Object type gives a GameObject, whereas Unity returns the asset stored
            // in the bundle with its own type and content.
            return Resources.MakeAsset(type == null || type == typeof(Object) ? typeof(GameObject) : type, Path.GetFileNameWithoutExtension(n), new byte[0], "");
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(GameObject));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { asset = LoadAsset(name, type), m_Done = true };
        public Object[] LoadAllAssets() { var l = new List<Object>(); foreach (var n in names) l.Add(LoadAsset(n)); return l.ToArray(); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new List<(string, string)>();
        internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            files.Add((fieldName, contents, fileName, mimeType));
        /// <summary>
        /// This returns a new empty dictionary on each call, whereas Unity's form headers carry the
        /// multipart Content-Type with its boundary; here that type is set only on the content
        /// ToContent builds.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>();

        // multipart/form-data, written the plain way Unity does (unquoted boundary, quoted names).
        internal HttpContent ToContent()
        {
            string boundary = "UnityFormBoundary" + Guid.NewGuid().ToString("N");
            var content = new MultipartContent("form-data", boundary);
            content.Headers.Remove("Content-Type");
            content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
            void Part(HttpContent part, string disposition) { part.Headers.TryAddWithoutValidation("Content-Disposition", disposition); content.Add(part); }
            foreach (var f in fields)
            {
                var part = new ByteArrayContent(Encoding.UTF8.GetBytes(f.value));
                part.Headers.TryAddWithoutValidation("Content-Type", "text/plain; charset=utf-8");
                Part(part, "form-data; name=\"" + f.name + "\"");
            }
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.data ?? new byte[0]);
                part.Headers.TryAddWithoutValidation("Content-Type", f.mimeType ?? "application/octet-stream");
                Part(part, "form-data; name=\"" + f.name + "\"; filename=\"" + (f.fileName ?? "file.dat") + "\"");
            }
            return content;
        }
        public byte[] data => ToContent().ReadAsByteArrayAsync().Result;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        volatile float m_Progress;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;
        AssetBundle m_Bundle;

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : m_Progress;
        public float uploadProgress => done ? 1f : 0f;
        public string error => done ? m_Error : null;
        public byte[] bytes => done ? m_Bytes : new byte[0];
        public int bytesDownloaded => bytes.Length;
        public string text => done ? Encoding.UTF8.GetString(m_Bytes) : "";
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public override bool keepWaiting => !done;
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) }; m_Texture.LoadImage(bytes); }
                return m_Texture;
            }
        }
        public AssetBundle assetBundle => m_Bundle ?? (m_Bundle = done && m_Error == null ? AssetBundle.LoadFromMemory(m_Bytes) : null);

        public WWW(string url) : this(url, (HttpContent)null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.ToContent(), null) { }
        public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData ?? new byte[0]), null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, new ByteArrayContent(postData ?? new byte[0]), headers) { }
        WWW(string url, HttpContent post, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Transfer(post, headers));
        }

        async Task Transfer(HttpContent post, Dictionary<string, string> headers)
        {
            try
            {
                string lower = url.ToLowerInvariant();
                if (lower.StartsWith("http://") || lower.StartsWith("https://"))
                {
                    var request = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, url) { Content = post };
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) post?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        long total = response.Content.Headers.ContentLength ?? -1;
                        var ms = new MemoryStream();
                        using (var s = await response.Content.ReadAsStreamAsync())
                        {
                            var buf = new byte[65536];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                if (total > 0) m_Progress = Math.Min(0.99f, ms.Length / (float)total);
                            }
                        }
                        m_Bytes = ms.ToArray();
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    string path = url;
                    if (lower.StartsWith("jar:")) { lower = lower.Substring(4); path = url.Substring(4).Replace("!/", "/"); }
                    if (lower.StartsWith("file://")) path = Uri.UnescapeDataString(path.Substring(7));
                    if (path.StartsWith("//")) path = path.Substring(1);
                    if (path.Contains("://")) m_Error = "Unsupported URL";
                    else if (!File.Exists(path)) m_Error = "Couldn't open file " + path;
                    else m_Bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e) { m_Error = (e.InnerException ?? e).Message; }
            finally { done = true; }
        }

        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
    }
}
