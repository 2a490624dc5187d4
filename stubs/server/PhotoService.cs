// Stand-in for the app's photo service (App/src/ARUIManage.cs, UploadPNG): the multipart upload
// at the path the code names. The file part is stored under its file name in <dir>/photos/, the query
// string (the fields the app sends in the address) in "<file name>.txt" beside it; answers success.
using System.Collections.Generic;
using System.IO;
using System.Net;

public partial class StubServer
{
    public const string PhotoPath = "/service/app/userShow/saveUserShow.do";

    Reply Photo(HttpListenerRequest req)
    {
        if (req.HttpMethod != "POST") return Fail(405, "the photo service takes a POST");
        Dictionary<string, Part> form = ReadForm(req);
        Part file = null;
        foreach (var p in form.Values) if (p.FileName != null) { file = p; break; }
        if (file == null) return Fail(400, "no file part in the upload");
        string name = PlainName(Path.GetFileName(file.FileName)) ? Path.GetFileName(file.FileName) : "upload-" + Stamp() + ".bin";
        string folder = Path.Combine(Dir, "photos");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, name), file.Data);
        string raw = req.RawUrl ?? "";
        int q = raw.IndexOf('?');
        File.WriteAllText(Path.Combine(folder, name + ".txt"), q < 0 ? "" : raw.Substring(q + 1));
        var r = Json(200, new { retCode = "0", comment = "stored " + name });
        r.Note = "photo " + name + " (" + file.Data.Length + "B, field " + file.Name + ")";
        return r;
    }
}
