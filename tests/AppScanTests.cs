using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Pack download and cache, the scan screen, the camera switch, taking a photo and leaving,
// then the rule ARUIManage.ToBinary.
public class AppScanTests
{
	// Records a UI object being hidden and shown.
	class Seen : MonoBehaviour
	{
		public List<string> Log = new List<string>();
		void OnEnable() => Log.Add("on");
		void OnDisable() => Log.Add("off");
	}

	[Fact]
	public void PackUrlIsDownloadedWithProgressThenLoadedFromTheCache()
	{
		string dir = Path.Combine(Path.GetTempPath(), "artest-" + Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "packs"));
		File.WriteAllText(Path.Combine(dir, "packs", "teach.pack"), "hello\nmodel\n");
		var server = new StubServer();
		server.Start(0, dir);
		string url = server.Url + "/packs/teach.pack";

		BraroTo.First = true;
		string data = TestApp.Start("LoadScene", url);
		Host.Frame();
		Assert.StartsWith("正在下载：", GameObject.Find("Canvas/Progress").GetComponent<UnityEngine.UI.Text>().text);
		Assert.True(TestApp.RunUntil(() => Application.loadedLevelName == "GameScene", 30));
		Assert.Equal("hello\nmodel\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "teach.pack")));
		Assert.Equal(new[] { "GET /packs/teach.pack 200" }, server.Requests);

		// A pack the server lacks: the error stays on the progress text and the start stays.
		BraroTo.First = true;
		TestApp.Start("LoadScene", server.Url + "/packs/none.pack");
		var progress = GameObject.Find("Canvas/Progress").GetComponent<UnityEngine.UI.Text>();
		Assert.True(TestApp.RunUntil(() => progress.text.StartsWith("下载失败："), 30));
		Host.RunFrames(3);
		Assert.StartsWith("下载失败：", progress.text);
		Assert.Equal("LoadScene", Application.loadedLevelName);
		server.Stop();

		// The next start, same data folder and URL, server gone: the cached pack opens the game.
		BraroTo.First = true;
		TestApp.Start("LoadScene", "--data", data, url);
		Assert.True(TestApp.RunUntil(() => Application.loadedLevelName == "GameScene", 30));
		Assert.Contains("本地下载", TestApp.Log);
		BraroTo.First = true;   // as at a fresh launch, for other tests of the start
	}

	[Fact]
	public void ScanLineSweepsAndFollowsARDatasWithCloudRecognition()
	{
		TestApp.Start("ARScene");
		GameObject ray = GameObject.Find("Canvas/Ray");
		var engine = GameObject.Find("ZalraVikCamera").GetComponent<ZalraVikEngine>();
		var ys = new List<float>();
		for (int i = 0; i < 75; i++) { Host.Frame(); ys.Add(ray.transform.localPosition.y); }
		Assert.True(ys[0] < Screen.height && ys[1] < ys[0]);                 // sweeps down from the top
		int restart = ys.FindIndex(1, 70, y => y > ys[0]);                  // jumps back up once at the bottom
		Assert.InRange(restart, 50, 56);                                    // 720 px at 400 px/s = 54 frames
		Assert.True(engine.useCloudRecognition);

		ARDatas.showRay = false;
		ARDatas.isUseCloud = false;
		Host.Frame();
		Assert.False(ray.activeSelf);
		Assert.False(engine.useCloudRecognition);
	}

	[Fact]
	public void CameraButtonRestartsTheRunningEngineWithTheOtherCamera()
	{
		TestApp.Start("ARScene", "--appkey", "K", "--secret", "S");
		Host.RunFrames(3);
		var engine = GameObject.Find("ZalraVikCamera").GetComponent<ZalraVikEngine>();
		var seen = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			GameObject background = GameObject.Find("camera source 0");
			Host.Click("Canvas/Tools/CameraDirection");
			GameObject now = GameObject.Find("camera source 0");
			seen.Add(engine.CameraDirection + (now != null && now != background ? " restarted" : ""));
		}
		// The button first asks for the back camera, which is already on, then alternates.
		Assert.Equal(new[] { "CAMERA_BACK", "CAMERA_FRONT restarted", "CAMERA_BACK restarted" }, seen);
	}

	[Theory]
	[InlineData("Android", "/mnt/sdcard/DCIM/ARphoto/")]
	[InlineData("WindowsEditor", null)]   // off Android the photo lands beside test.txt
	public void TakePhotoHidesTheButtonsAndSavesThePngNamedInTestTxt(string platform, string folder)
	{
		TestApp.Start("ARScene", "--platform", platform);
		Host.Frame();
		var seen = GameObject.Find("Canvas/Tools").AddComponent<Seen>();
		seen.Log.Clear();
		Host.Click("Canvas/Tools/TakePhoto");
		Assert.Equal(new[] { "off", "on" }, seen.Log);
		Assert.NotNull(GameObject.Find("Canvas/Exit"));

		string name = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "test.txt")).Single();
		string png = (folder ?? Application.persistentDataPath + "/") + name;
		try
		{
			Assert.Matches(@"^Image\d+\.png$", name);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		}
		finally { File.Delete(png); }
	}

	[Theory]
	[InlineData("ARScene", "Canvas/Exit")]        // ARUIManage's exit
	[InlineData("ARScene", "Canvas/ExitButton")]  // ExitButton
	[InlineData("GameScene", "Canvas/Exit")]      // HLExit
	public void ExitButtonsOpenSelectSceneAndTellJavaWindow111(string scene, string button)
	{
		TestApp.Start(scene);
		Host.Frame();
		Host.Click(button);
		Assert.Equal("SelectScene", Application.loadedLevelName);
		Assert.Equal(new[] { "_ShowWndTest 111" }, TestApp.Java);
	}

	[Theory]
	[InlineData("A", "01000001")]
	[InlineData("", "")]
	[InlineData("未", "111001101001110010101010")]   // three UTF-8 bytes, eight digits each
	public void ToBinaryGivesEightDigitsPerUtf8Byte(string text, string bits)
	{
		TestApp.Start("ARScene");
		Assert.Equal(bits, GameObject.Find("Canvas").GetComponent<ARUIManage>().ToBinary(text));
	}
}
