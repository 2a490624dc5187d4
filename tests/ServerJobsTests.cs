using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ripple.Operation;
using UnityEngine;
using Xunit;
using RippleQueue = Ripple.Operation.Queue;

// Photo upload, SDK sign-in and cloud recognition against the server stand-ins
// started in-process, and the rules they rest on. The sign-in service always refuses, so what needs
// a signed-in session starts from a stored sign-in reply (OauthResult.setResult).
public class ServerJobsTests : IDisposable
{
	readonly StubServer s = new StubServer();
	readonly string dir = Path.Combine(Path.GetTempPath(), "srvtest-" + Path.GetRandomFileName());

	public ServerJobsTests()
	{
		s.Start(0, dir);
		Pump();   // what earlier tests left in the request queue
		ForgetSignIn();
	}

	public void Dispose()
	{
		ForgetSignIn();
		ZalraVikEngine.ISDEBUG = false;
		s.Stop();
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	// No sign-in reply stored, as at the program's start.
	static void ForgetSignIn()
	{
		foreach (FieldInfo f in typeof(OauthResult).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			f.SetValue(null, f.Name == "oauthResult" ? "" : null);
	}

	// Runs the SDK's request queue (the engine's Update does it every frame) until it is empty.
	static void Pump()
	{
		RippleQueue q = Single<RippleQueue>.instance();
		for (int i = 0; i < 2500 && q.Count > 0; i++) { q.Update(); Thread.Sleep(2); }
	}

	// A sign-in reply as the service would send it, its addresses on the given server.
	static string Reply(string url, string token = "T1")
	{
		return "{\"retCode\":\"0\"," + (token == null ? "" : "\"token\":\"" + token + "\",") + "\"apis\":{\"log\":{\"crash\":\"" + url + StubServer.CrashPath
			+ "\"},\"recognize\":{\"recognize\":\"" + url + StubServer.RecognizePath + "\",\"get_keys\":\"" + url + StubServer.KeysPath + "\"}}}";
	}

	static ZalraVikEngine Engine() { return GameObject.Find("ZalraVikCamera").GetComponent<ZalraVikEngine>(); }

	static string Bits(string text)
	{
		return string.Concat(Encoding.UTF8.GetBytes(text).Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
	}

	// Take a photo, then upload it: the photo service gets the PNG and the query in bit strings.
	[Fact]
	public void PhotoIsUploadedWithItsQuery()
	{
		TestApp.Start("ARScene", "--server", s.Url);
		Host.Frame();
		Host.Click("Canvas/Tools/TakePhoto");
		Host.RunFrames(3);
		Host.Click("Canvas/Tools/PhotoAlbum");
		Assert.True(TestApp.RunUntil(() => TestApp.Log.Contains("Finished Uploading Screenshot"), 60));

		Assert.Equal(new[] { "POST " + StubServer.PhotoPath + " 200" }, s.Requests);
		string png = Directory.GetFiles(Path.Combine(dir, "photos"), "Image*.png").Single();
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		Assert.Equal("userShowType=0&userShowAddress=" + Bits("未填写的地址") + "&clientEquipment=oppo&userId=10001&userShowDesc=" + Bits("未发表心情..."),
			File.ReadAllText(png + ".txt"));
		string phoneCopy = "/mnt/sdcard/DCIM/ARphoto/" + Path.GetFileName(png);   // where the photo job put it on "Android"
		if (File.Exists(phoneCopy)) File.Delete(phoneCopy);
	}

	// With a key and the sign-in address of Resources/zalravikConfig, the engine sends the signed
	// request five times in all, then draws the refusal's comment.
	[Fact]
	public void RefusedSignInIsSentFiveTimesThenItsCommentIsDrawn()
	{
		string res = Path.Combine(dir, "Resources");
		Directory.CreateDirectory(res);
		File.WriteAllText(Path.Combine(res, "zalravikConfig.json"), "{\"isDebug\":true,\"oauthUrl\":\"" + s.Url + StubServer.SignInPath + "\"}");
		var log = new List<string>();
		Application.LogCallback hook = (text, stack, type) => { lock (log) log.Add(text); };
		Application.logMessageReceived += hook;
		try
		{
			Host.Reset();
			Host.AddResourcesFolder(res);   // ahead of the example's own settings
			Program.Setup("--data", Path.Combine(dir, "data"), "--appkey", "K", "--secret", "S");
			Host.LoadScene("ARScene");
			Func<int> engineRefusals = () => { lock (log) return log.Count(l => l.StartsWith("ZalraVikEngine == auth failed")); };

			Assert.True(TestApp.RunUntil(() => Host.ScreenText.Contains(StubServer.SignInRefusal), 60));
			Assert.Equal(5, engineRefusals());
			Host.RunSeconds(2);
			TestApp.RunUntil(() => Single<RippleQueue>.instance().Count == 0, 60);
			Assert.Equal(5, engineRefusals());
			Assert.Contains(StubServer.SignInRefusal, Host.ScreenText);
			// The rest were asked for by cloud recognition finding no token (OauthResult.getToken).
			int others; lock (log) others = log.Count(l => l.StartsWith("auth fail: " + StubServer.SignInRefusal));
			Assert.Equal(5 + others, s.Requests.Count(r => r == "POST " + StubServer.SignInPath + " 200"));
		}
		finally { Application.logMessageReceived -= hook; }
	}

	// Cloud recognition behind the licence: throttled frames go out, the match's key package and bundle are unzipped
	// into the cloud folders and listed, the bundle's object appears under the engine; a second start
	// with the same data loads it from the cache without a download.
	[Fact]
	public void CloudMatchIsDownloadedLoadedAndThenCached()
	{
		string target = Path.Combine(dir, "cloud", "poster");
		Directory.CreateDirectory(target);
		File.WriteAllText(Path.Combine(target, "poster.db"), "key data");
		File.WriteAllText(Path.Combine(target, "poster.unity3d"), "assets/cloud/Robot.prefab\n");
		OauthResult.setResult(Reply(s.Url));

		string data = TestApp.Start("ARScene", "--appkey", "K", "--secret", "S");
		Host.Frame();
		CloudReco reco = Engine().cloudReco;
		Assert.True(TestApp.RunUntil(() => reco.count == 30));   // thirty frames counted, none sent yet
		Assert.Empty(s.Requests);
		Assert.True(TestApp.RunUntil(() => GameObject.Find("ZalraVikCamera/Robot(Clone)") != null, 60));
		Assert.Equal(new[] { "POST " + StubServer.RecognizePath + " 200", "POST " + StubServer.KeysPath + " 200", "GET " + StubServer.BundlePrefix + "poster/8.zip 200" },
			s.Requests.Take(3));
		string files = Application.persistentDataPath;
		Assert.Equal("key data", File.ReadAllText(Path.Combine(files, "ZalraVikCloud", "poster.db")));
		Assert.Equal("assets/cloud/Robot.prefab\n", File.ReadAllText(Path.Combine(files, "AssetBundles", "poster.unity3d")));
		Assert.Contains("\"key\":\"poster\"", File.ReadAllText(Path.Combine(files, "AssetBundles", "unity3dlist.txt")));

		int before = s.Requests.Count;
		TestApp.Start("ARScene", "--data", data, "--appkey", "K", "--secret", "S");
		Assert.True(TestApp.RunUntil(() => GameObject.Find("ZalraVikCamera/Robot(Clone)") != null, 60));
		List<string> again = s.Requests.Skip(before).ToList();
		Assert.Contains("POST " + StubServer.RecognizePath + " 200", again);
		Assert.DoesNotContain(again, r => r.Contains(StubServer.KeysPath) || r.Contains(StubServer.BundlePrefix));
	}

	// The signed data of the sign-in: every name but the secret's, the signature (made with the secret) last.
	[Fact]
	public void SignInDataNamesEverythingButTheSecretAndEndsWithTheSignature()
	{
		Oauth.setAppKey("K");
		Oauth.setAppSecret("Secret-42");
		Hashtable table = Oauth.getAuthTable();
		Assert.Equal(new object[] { "data" }, table.Keys.Cast<object>());
		string data = Encoding.UTF8.GetString(Convert.FromBase64String((string)table["data"]));
		Assert.DoesNotContain("Secret-42", data);
		string[][] pairs = data.Split('&').Select(p => p.Split('=', 2)).ToArray();
		Assert.Equal(new[] { "appKey", "timestamp", "nonce", "longitude", "latitude", "nettype", "version", "udid", "client", "appName",
			"identifier", "companyName", "unityVersion", "resolution", "os", "osVersion", "deviceType", "signature" }, pairs.Select(p => p[0]));
		Dictionary<string, string> v = pairs.ToDictionary(p => p[0], p => p[1]);
		Assert.Equal("K", v["appKey"]);
		Assert.Equal(ZalraVikPlugin.zalravikAuthEncryption("K", "Secret-42", v["timestamp"], v["nonce"], v["longitude"], v["latitude"], v["nettype"], v["version"]),
			v["signature"]);
	}

	// OauthResult: with nothing stored, asking for the token asks the sign-in service; a stored reply is read
	// back (a missing token re-read from it, without a sign-in), and the crash-log upload uses it.
	[Fact]
	public void StoredSignInReplyIsReadBackAndUsedForTheCrashLog()
	{
		Oauth.setAppKey("K");
		Oauth.setAppSecret("S");
		Oauth.oauthUrl = s.Url + StubServer.SignInPath;
		Assert.Null(OauthResult.getToken());
		Pump();
		Assert.Equal(new[] { "POST " + StubServer.SignInPath + " 200" }, s.Requests);

		OauthResult.setResult(Reply(s.Url, null));
		Assert.Equal("", OauthResult.getToken());
		Assert.Equal(0, Single<RippleQueue>.instance().Count);
		OauthResult.setResult(Reply(s.Url));
		Assert.Equal(new[] { "T1", s.Url + StubServer.CrashPath, s.Url + StubServer.RecognizePath, s.Url + StubServer.KeysPath },
			new[] { OauthResult.getToken(), OauthResult.getCrashUrl(), OauthResult.getRecognizeUrl(), OauthResult.getKeyUrl() });

		string crash = Path.Combine(dir, "crashlog.txt");
		File.WriteAllText(crash, "boom at frame 7");
		ZalraVikUtils.uploadCrashLog(crash, "K", "S");
		Pump();
		string stored = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "crash")).Single());
		Assert.Contains("token=T1\n", stored);
		Assert.EndsWith("\n\nboom at frame 7", stored);
	}

	// A recognition reply naming "../escape": the key package is fetched but nothing is written outside
	// the cloud folder, and the recognition fails.
	[Fact]
	public void CloudRecoRefusesATargetIdThatEscapesItsFolder()
	{
		var zip = new MemoryStream();
		using (var a = new ZipArchive(zip, ZipArchiveMode.Create, true))
		using (var w = new StreamWriter(a.CreateEntry("escape.db").Open())) w.Write("key data");
		byte[] match = Encoding.UTF8.GetBytes("{\"retCode\":\"0\",\"instances\":[{\"material\":{\"target_id\":\"../escape\"},\"resources\":[]}]}");
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var fake = new HttpListener();
		fake.Prefixes.Add(url + "/");
		fake.Start();
		var asked = new List<string>();
		Task.Run(async () =>
		{
			while (fake.IsListening)
			{
				HttpListenerContext c = await fake.GetContextAsync();
				lock (asked) asked.Add(c.Request.Url.AbsolutePath);
				byte[] body = c.Request.Url.AbsolutePath == StubServer.RecognizePath ? match : zip.ToArray();
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		});
		try
		{
			OauthResult.setResult(Reply(url));
			TestApp.Start("ARScene", "--appkey", "K", "--secret", "S");
			Host.Frame();
			CloudReco reco = Engine().cloudReco;
			Assert.True(TestApp.RunUntil(() => reco.state == CloudReco.CLOUD_STATE.STATE_FAILD, 60));
			lock (asked) Assert.Equal(new[] { StubServer.RecognizePath, StubServer.KeysPath }, asked.Take(2));
			string files = Application.persistentDataPath;
			Assert.False(File.Exists(Path.Combine(files, "escape.db")));
			Assert.False(File.Exists(Path.Combine(files, "escape.zip")));
		}
		finally { fake.Close(); }
	}

	// Request: a refused connection and an HTTP error status both complete with an error and no response file.
	[Fact]
	public void RequestsCompleteWithAnErrorOnRefusalOrErrorStatus()
	{
		var missing = new Request(s.Url + "/no-such-file");
		var refused = new Request(s.Url + StubServer.SignInPath, new Hashtable { { "data", "x" } }, true, "POST");
		var done = new List<Entry>();
		missing.OnComplete.Add(done.Add);
		refused.OnComplete.Add(done.Add);
		Single<RippleQueue>.instance().Add(missing, false);
		Pump();
		s.Stop();
		Single<RippleQueue>.instance().Add(refused, false);
		Pump();
		Assert.Equal(new Entry[] { missing, refused }, done);
		Assert.Equal("HTTP 404 Not Found", missing.error);
		Assert.Contains("refused", refused.error, StringComparison.OrdinalIgnoreCase);
		Assert.Equal(0, refused.status);
		Assert.Null(missing.responseFile);
		Assert.Null(refused.responseFile);
	}
}
