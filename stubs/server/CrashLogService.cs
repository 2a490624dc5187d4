// Stand-in for the SDK's crash-log upload (ZalraVikUtils.uploadCrashLog: a POST to the "apis.log.crash"
// address of the sign-in reply, form Oauth.getCrashLogTable: data, token, content). Stores what it gets
// in <dir>/crash/crash-<time>.txt (the other fields as name=value lines, a blank line, then content).
using System.IO;
using System.Net;
using System.Text;

public partial class StubServer
{
    public const string CrashPath = "/log/crash";

    Reply Crash(HttpListenerRequest req)
    {
        if (req.HttpMethod != "POST") return Fail(405, "the crash-log service takes a POST");
        var form = ReadForm(req);
        var text = new StringBuilder();
        foreach (var p in form.Values) if (p.Name != "content") text.Append(p.Name).Append('=').Append(p.Text).Append('\n');
        text.Append('\n').Append(Field(form, "content") ?? "");
        string folder = Path.Combine(Dir, "crash");
        Directory.CreateDirectory(folder);
        string name = "crash-" + Stamp() + ".txt";
        File.WriteAllText(Path.Combine(folder, name), text.ToString());
        var r = Json(200, new { retCode = "0", comment = "crash log stored as " + name });
        r.Note = "crash log " + name;
        return r;
    }
}
