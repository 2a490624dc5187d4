// Stand-in for the servers the app and the SDK talk to (DESIGN.md, "Servers"): one HttpListener on
// 127.0.0.1 only, routing to the photo service, the SDK's sign-in service (always refuses), cloud
// recognition, crash-log upload, and plain static files from the content folder for any other GET.
// In-process use: var s = new StubServer(); s.Start(0, dir); ... s.Url ...; s.Stop();  (port 0 picks a free port)
// One line per request goes to stdout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public partial class StubServer : IDisposable
{
    HttpListener listener;
    readonly List<string> requests = new List<string>();

    public int Port { get; private set; }
    public string Dir { get; private set; }
    /// <summary>Base address without a trailing slash, e.g. http://127.0.0.1:8090</summary>
    public string Url { get { return "http://127.0.0.1:" + Port; } }
    /// <summary>"METHOD /path STATUS" of every request served so far.</summary>
    public List<string> Requests { get { lock (requests) return new List<string>(requests); } }

    public void Start(int port, string dir)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Dir = Path.GetFullPath(dir);
        Directory.CreateDirectory(Dir);
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        var l = listener;
        Task.Run(() => Loop(l));
    }

    public void Stop()
    {
        var l = listener;
        listener = null;
        if (l == null) return;
        try { l.Stop(); l.Close(); } catch (Exception) { }
    }

    public void Dispose() { Stop(); }

    async Task Loop(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await l.GetContextAsync(); } catch (Exception) { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    sealed class Reply
    {
        public int Status = 200;
        public string Type = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public string Note = "";
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string path = req.Url.AbsolutePath;
        Reply r;
        try
        {
            if (path == PhotoPath) r = Photo(req);
            else if (path == SignInPath) r = SignIn(req);
            else if (path == RecognizePath) r = Recognize(req);
            else if (path == KeysPath) r = Keys(req);
            else if (path.StartsWith(BundlePrefix, StringComparison.Ordinal)) r = Bundle(path.Substring(BundlePrefix.Length));
            else if (path == CrashPath) r = Crash(req);
            else r = Static(req, path);
        }
        catch (Exception e)
        {
            r = Json(500, new { retCode = "1", comment = "stand-in server error: " + e.Message });
            r.Note = e.GetType().Name + ": " + e.Message;
        }
        string line = req.HttpMethod + " " + path + " " + r.Status;
        lock (requests) requests.Add(line);
        Console.WriteLine("[server] " + line + " " + r.Body.Length + "B" + (r.Note.Length > 0 ? " " + r.Note : ""));
        try
        {
            var res = ctx.Response;
            res.StatusCode = r.Status;
            res.ContentType = r.Type;
            res.ContentLength64 = req.HttpMethod == "HEAD" ? 0 : r.Body.Length;
            if (req.HttpMethod != "HEAD") res.OutputStream.Write(r.Body, 0, r.Body.Length);
            res.Close();
        }
        catch (Exception) { }
    }

    // ---- helpers shared by the parts ----

    static Reply Json(int status, object value)
    {
        return new Reply { Status = status, Body = JsonSerializer.SerializeToUtf8Bytes(value) };
    }

    /// <summary>A refusal or failure in the services' shape: a non-zero retCode and a comment.</summary>
    static Reply Fail(int status, string comment)
    {
        var r = Json(status, new { retCode = "1", comment = comment });
        r.Note = comment;
        return r;
    }

    /// <summary>True when name is one plain file or folder name (no separators, not "." or "..").</summary>
    static bool PlainName(string name)
    {
        return !string.IsNullOrEmpty(name) && name != "." && name != ".."
            && name.IndexOfAny(new[] { '/', '\\', '\0' }) < 0 && name == Path.GetFileName(name);
    }

    static string Stamp() { return DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"); }

    /// <summary>One form field: text fields have no FileName.</summary>
    public sealed class Part
    {
        public string Name, FileName, Type;
        public byte[] Data;
        public string Text { get { return Encoding.UTF8.GetString(Data); } }
    }

    /// <summary>Reads a multipart/form-data or application/x-www-form-urlencoded body into its fields.</summary>
    static Dictionary<string, Part> ReadForm(HttpListenerRequest req)
    {
        var form = new Dictionary<string, Part>();
        var ms = new MemoryStream();
        req.InputStream.CopyTo(ms);
        byte[] body = ms.ToArray();
        string type = req.ContentType ?? "";
        var bm = Regex.Match(type, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
        if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && bm.Success)
        {
            byte[] delim = Encoding.ASCII.GetBytes("--" + bm.Groups[1].Value);
            byte[] crlf2 = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int headEnd = IndexOf(body, crlf2, start);
                if (headEnd < 0) break;
                int next = IndexOf(body, delim, headEnd + 4);
                if (next < 0) break;
                int end = Math.Max(headEnd + 4, next - 2); // the CRLF before the delimiter is not data
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                var p = new Part
                {
                    Name = Param(head, "name"),
                    FileName = Param(head, "filename"),
                    Type = Regex.Match(head, @"Content-Type:\s*([^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value,
                    Data = body.AsSpan(headEnd + 4, end - headEnd - 4).ToArray()
                };
                if (p.FileName == null)
                {
                    string star = Param(head, "filename\\*");
                    if (star != null) p.FileName = Uri.UnescapeDataString(star.Substring(star.IndexOf("''", StringComparison.Ordinal) + 2));
                }
                if (p.Name != null) form[p.Name] = p;
                pos = next;
            }
        }
        else
        {
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                form[name] = new Part { Name = name, Data = Encoding.UTF8.GetBytes(value) };
            }
        }
        return form;
    }

    /// <summary>A Content-Disposition parameter, quoted (name="x") or not (name=x); null when absent.</summary>
    static string Param(string head, string name)
    {
        var m = Regex.Match(head, @"[;\s]" + name + "=(\"([^\"]*)\"|[^;\\r\\n]*)", RegexOptions.IgnoreCase);
        if (!m.Success) return null;
        return m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value.Trim();
    }

    static int IndexOf(byte[] data, byte[] find, int from)
    {
        int i = data.AsSpan(Math.Min(from, data.Length)).IndexOf(find);
        return i < 0 ? -1 : i + from;
    }

    static string Field(Dictionary<string, Part> form, string name)
    {
        Part p;
        return form.TryGetValue(name, out p) ? p.Text : null;
    }
}
