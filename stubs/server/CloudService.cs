// Stand-in for the SDK's cloud recognition service (ZALRAVIK/src/CloudReco.cs; its addresses come
// from the sign-in reply: apis.recognize.recognize and apis.recognize.get_keys). It holds one target:
//   <dir>/cloud/<targetId>/<targetId>.db        the target's key file (tracking data)
//   <dir>/cloud/<targetId>/<targetId>.unity3d   its content bundle (the same one for every platform)
// (the first such folder in name order). A recognition request (form: data, signature, image, token)
// is answered with that target and a resource for each platform type ZalraVikFileUtil.getPlatformName
// sends; with no target, or no image or token, a failure with a comment. The key package (form: type=files,
// files=<targetId>, retType=package, token) and the bundle are served as zips of one entry each, as
// ZalraVikFileUtil.DecompressFile expects (it writes every entry to one file).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

public partial class StubServer
{
    public const string RecognizePath = "/cloud/recognize";
    public const string KeysPath = "/cloud/get_keys";
    public const string BundlePrefix = "/cloud/bundle/";  // + <targetId>/<platform type>.zip
    /// <summary>resource_type values: Android 8, iOS 9, Windows 10, macOS 11 (ZalraVikFileUtil.getPlatformName).</summary>
    public static readonly string[] PlatformTypes = { "8", "9", "10", "11" };

    /// <summary>The held target's id, or null when the cloud folder holds none.</summary>
    public string CloudTarget()
    {
        string root = Path.Combine(Dir, "cloud");
        if (!Directory.Exists(root)) return null;
        return Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)
            .FirstOrDefault(id => File.Exists(TargetFile(id, ".db")) && File.Exists(TargetFile(id, ".unity3d")));
    }

    string TargetFile(string id, string ext) { return Path.Combine(Dir, "cloud", id, id + ext); }

    Reply Recognize(HttpListenerRequest req)
    {
        if (req.HttpMethod != "POST") return Fail(405, "cloud recognition takes a POST");
        var form = ReadForm(req);
        Part image;
        if (!form.TryGetValue("image", out image) || image.Data.Length == 0) return Fail(200, "Cloud recognition failed: no image in the request.");
        if (string.IsNullOrEmpty(Field(form, "token"))) return Fail(200, "Cloud recognition failed: no token in the request.");
        string id = CloudTarget();
        if (id == null) return Fail(200, "Cloud recognition failed: no target is held by this stand-in (" + Path.Combine(Dir, "cloud") + ").");
        // The source id changes with the bundle's bytes, so a new bundle is downloaded again.
        string hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(TargetFile(id, ".unity3d")))).Substring(0, 12).ToLowerInvariant();
        var r = Json(200, new
        {
            retCode = "0",
            comment = "recognised",
            instances = new[] { new {
                material = new { target_id = id },
                resources = PlatformTypes.Select(t => new {
                    id = id + "-" + t + "-" + hash,
                    resource_type = t,
                    resource_data = new { content = Url + BundlePrefix + id + "/" + t + ".zip" }
                }).ToArray()
            } }
        });
        r.Note = "recognised " + id + " (image " + image.Data.Length + "B)";
        return r;
    }

    Reply Keys(HttpListenerRequest req)
    {
        if (req.HttpMethod != "POST") return Fail(405, "the key service takes a POST");
        var form = ReadForm(req);
        if (string.IsNullOrEmpty(Field(form, "token"))) return Fail(403, "Key package refused: no token in the request.");
        string id = Field(form, "files");
        if (!PlainName(id) || !File.Exists(TargetFile(id, ".db"))) return Fail(404, "No key package for target " + id + ".");
        var r = Zip(id + ".db", TargetFile(id, ".db"));
        r.Note = "key package of " + id;
        return r;
    }

    Reply Bundle(string rest)
    {
        string[] parts = rest.Split('/');
        string id = parts.Length == 2 ? Uri.UnescapeDataString(parts[0]) : null;
        string type = parts.Length == 2 && parts[1].EndsWith(".zip") ? parts[1].Substring(0, parts[1].Length - 4) : null;
        if (!PlainName(id) || !PlatformTypes.Contains(type) || !File.Exists(TargetFile(id, ".unity3d")))
            return Fail(404, "No bundle at " + BundlePrefix + rest + ".");
        var r = Zip(id + ".unity3d", TargetFile(id, ".unity3d"));
        r.Note = "bundle of " + id + " for type " + type;
        return r;
    }

    static Reply Zip(string entryName, string file)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        using (var s = zip.CreateEntry(entryName).Open())
        {
            byte[] data = File.ReadAllBytes(file);
            s.Write(data, 0, data.Length);
        }
        return new Reply { Type = "application/zip", Body = ms.ToArray() };
    }
}
