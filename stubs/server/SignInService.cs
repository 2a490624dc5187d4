// Stand-in for the SDK's sign-in service (ZALRAVIK/src/Oauth.cs, ZalraVikUtils.authRequest; the
// address is Oauth.oauthUrl, default https://api.vendor.example/auth/sdk, set by "oauthUrl" in
// Resources/zalravikConfig). It is a licence server, so this stand-in ALWAYS refuses, by design: it
// answers {"retCode":"1","comment":...}; no key, request or setting passes it. The field names of
// the signed "data" (Base64 of name=value&...&signature=...) are logged, never their values.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

public partial class StubServer
{
    public const string SignInPath = "/auth/sdk";
    public const string SignInRefusal = "Licence refused: this is a local stand-in of the sign-in service, which accepts no key.";

    Reply SignIn(HttpListenerRequest req)
    {
        string data = req.HttpMethod == "POST" ? Field(ReadForm(req), "data") : null;
        var names = new List<string>();
        try
        {
            foreach (string pair in Encoding.UTF8.GetString(Convert.FromBase64String(data ?? "")).Split('&', StringSplitOptions.RemoveEmptyEntries))
                names.Add(pair.Split('=')[0]);
        }
        catch (FormatException) { names.Add("(data is not Base64)"); }
        // Always refuses, by design: the licence cannot be had here.
        var r = Fail(200, data == null ? "Licence refused: no signed data in the request." : SignInRefusal);
        r.Note = "sign-in refused; data names: " + (names.Count == 0 ? "none" : string.Join(",", names));
        return r;
    }
}
