// Stand-in for plain web hosting (content packs for BraroTo, web videos for VideoPlayer): any other
// GET or HEAD path is a file under the content folder; nothing outside the folder is served.
using System;
using System.IO;
using System.Net;

public partial class StubServer
{
    Reply Static(HttpListenerRequest req, string path)
    {
        if (req.HttpMethod != "GET" && req.HttpMethod != "HEAD") return Fail(404, "no service at " + path);
        string root = Dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(Path.Combine(Dir, Uri.UnescapeDataString(path).TrimStart('/')));
        if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            return new Reply { Status = 404, Type = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes("not found: " + path) };
        string ext = Path.GetExtension(full).ToLowerInvariant();
        string type = ext == ".zip" ? "application/zip" : ext == ".mp4" ? "video/mp4" : ext == ".png" ? "image/png"
            : ext == ".jpg" ? "image/jpeg" : ext == ".json" ? "application/json" : ext == ".txt" ? "text/plain" : "application/octet-stream";
        return new Reply { Type = type, Body = File.ReadAllBytes(full) };
    }
}
