/*
 * Drives the AR scene through TestApp and Host to check the video player on the image target. On
 * Windows it checks that the video stays hidden until the target is seen, autoplays 33 ms per
 * frame, and supports pause, seek, stop and full-screen scaling. It also covers reopening a clip
 * and releasing its texture, and a web clip fetched once from a stub server into the persistent
 * Video cache, reused on restart and replaced by the error image on a 404. A second player is
 * refused, and on Android the video appears only after the Java side's per-frame message. Each
 * test calls TestApp.Start before reading Video, since the lookup searches the freshly loaded
 * scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Video on the example's target (ImageTarget/Video), a local clip on Windows, then the web
// video's cache and refusal, one video at a time, and Android's prepared message.
public class VideoTests
{
	/// <summary>
	/// Found by path on every access, so tests copy it into a local right after starting the scene.
	/// </summary>
	static VideoPlayer Video => GameObject.Find("ImageTarget/Video").GetComponent<VideoPlayer>();
	static string Material(VideoPlayer v) => v.GetComponent<Renderer>().sharedMaterial?.name;
	/// <summary>
	/// True only if the object is active, its renderer enabled and the shared material's name
	/// matches exactly; a missing material gives a null name and never matches.
	/// </summary>
	static bool Shows(VideoPlayer v, string material) => v.gameObject.activeInHierarchy && v.GetComponent<Renderer>().enabled && Material(v) == material;

	/// <summary>
	/// Builds a uniquely named temp folder holding video/cover.mp4 with the text "web clip", serves
	/// it and returns the address; callers must Stop the server.
	/// </summary>
	static string Serve(out StubServer server)
	{
		string dir = Path.Combine(Path.GetTempPath(), "artest-" + Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "video"));
		File.WriteAllText(Path.Combine(dir, "video", "cover.mp4"), "web clip");
		server = new StubServer();
		server.Start(0, dir);
		return server.Url;
	}

	[Fact]
	public void LocalClipOnASeenTargetPlaysOnWindows()
	{
		TestApp.Start("ARScene", "--platform", "WindowsEditor", "--appkey", "K", "--secret", "S");
		VideoPlayer video = Video;
		Host.Frame();
		Assert.False(video.gameObject.activeInHierarchy);                 // hidden until the target is seen
		TestApp.zalravikStubSetSeen("cover", 1);
		Assert.True(TestApp.RunUntil(() => Shows(video, "ZALRAVIK_VIDEO"), 1));
		var texture = (Texture2D)video.PlayMaterial.mainTexture;
		Assert.Equal(320, texture.width);                                   // the backend's clip size
		Assert.Equal(10000, video.getDuration());

		// Autoplay: each frame taken moves the position 33 ms and the frame written brightens.
		int at = video.getCurrentPosition();
		Host.RunFrames(30);
		// Thirty frames at 33 ms each move the position by 990.
		Assert.Equal(at + 30 * 33, video.getCurrentPosition());
		Assert.True(((Color32)texture.GetPixel(0, 0)).r > 64);

		video.Pause();
		at = video.getCurrentPosition();
		Host.RunFrames(5);
		Assert.Equal(at, video.getCurrentPosition());
		video.seekTo(5000);
		Assert.Equal(5000, video.getCurrentPosition());
		video.Play();
		Host.RunFrames(3);
		// From the seek to 5000, three played frames give 5000 + 3 × 33 = 5099.
		Assert.Equal(5099, video.getCurrentPosition());
		video.Stop();
		// Stop rewinds to zero rather than only halting.
		Assert.Equal(0, video.getCurrentPosition());

		// Full screen scales the target to the screen while tracked; original scale puts it back.
		Transform target = GameObject.Find("ImageTarget").transform;
		video.playFullScreen();
		Host.Frame();
		// Only the x component is checked, and only that it exceeds 1.
		Assert.True(target.localScale.x > 1f);
		video.playOriginScale();
		Host.Frame();
		Assert.Equal(Vector3.one, target.localScale);
	}

	[Fact]
	public void AWindowsPlayerOpensAnotherClipAndCloseDestroysItsTexture()
	{
		// Start returns the run's data folder, which is created here before the second clip is
		// written into it.
		string data = TestApp.Start("ARScene", "--platform", "WindowsEditor", "--appkey", "K", "--secret", "S");
		Directory.CreateDirectory(data);
		string other = Path.Combine(data, "other.mp4");
		File.WriteAllText(other, "other clip");
		var player = new VideoPlayerForWindows(Video);
		Texture2D shown = null;
		// Open returns 0 on success and hands the texture to show to the callback, which keeps
		// only the latest one.
		Assert.Equal(0, player.Open(Path.Combine(Application.streamingAssetsPath, "cover.mp4"), t => shown = t));
		player.seekTo(5000);
		Assert.Equal(0, player.Open(other, t => shown = t));            // opened, not the old clip's texture
		// The new clip starts at zero even though the first was sought to 5000.
		Assert.Equal(0, player.getCurrentPosition());
		player.Close();
		Host.Frame();
		// Unity's overloaded == reports a destroyed texture as null, which a plain null assertion
		// would not see.
		Assert.True(shown == null);
	}

	[Fact]
	public void WebVideoIsDownloadedOnceIntoTheCacheAndARefusalShowsTheErrorImage()
	{
		string url = Serve(out StubServer server);
		string[] options = { "--platform", "WindowsPlayer", "--appkey", "K", "--secret", "S", "--server", url };
		string data = TestApp.Start("ARScene", options);
		VideoPlayer video = Video;
		Host.Frame();
		TestApp.zalravikStubSetSeen("cover", 1);
		var shown = new List<string>();
		// Each poll records the current material so the loading material shown before the video
		// can be checked afterwards.
		Assert.True(TestApp.RunUntil(() => { shown.Add(Material(video)); return Shows(video, "ZALRAVIK_VIDEO"); }, 60));
		Assert.Contains("ZALRAVIK_LOADING", shown);                          // the loading animation meanwhile
		string cache = Path.Combine(Application.persistentDataPath, "Video");
		Assert.Equal("web clip", File.ReadAllText(Path.Combine(cache, "cover.mp4")));
		string list = File.ReadAllText(Path.Combine(cache, "videolist.txt"));
		Assert.Contains("\"cover\"", list);
		Assert.Contains(url + "/video/cover.mp4", list);
		// Exactly one download so far, answered 200.
		Assert.Equal(new[] { "GET /video/cover.mp4 200" }, server.Requests);

		// A later player for the same target and address, same data folder: played from the cache.
		TestApp.Start("ARScene", new[] { "--data", data }.Concat(options).ToArray());
		video = Video;
		Host.Frame();
		TestApp.zalravikStubSetSeen("cover", 1);
		Assert.True(TestApp.RunUntil(() => Shows(video, "ZALRAVIK_VIDEO"), 1));
		Assert.Single(server.Requests);

		// An address the server refuses, fresh data folder: the error image.
		options[options.Length - 1] = url + "/gone";
		TestApp.Start("ARScene", options);
		video = Video;
		Host.Frame();
		TestApp.zalravikStubSetSeen("cover", 1);
		Assert.True(TestApp.RunUntil(() => Shows(video, "ZALRAVIK_FAILED"), 60));
		Assert.Equal(VideoPlayer.VideoState.error, video.m_videoState);
		Assert.Equal("error", video.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		// Index 1 because the cached run added no request.
		Assert.Equal("GET /gone/video/cover.mp4 404", server.Requests[1]);
		server.Stop();
	}

	[Fact]
	public void ASecondEnabledPlayerGoesToTheErrorStateAndTheFirstPlaysOn()
	{
		TestApp.Start("ARScene", "--platform", "WindowsEditor", "--appkey", "K", "--secret", "S");
		VideoPlayer video = Video;
		Host.Frame();
		TestApp.zalravikStubSetSeen("cover", 1);
		Assert.True(TestApp.RunUntil(() => Shows(video, "ZALRAVIK_VIDEO"), 1));

		// The clone sits under the same parent while the first player is already playing.
		var second = Object.Instantiate(video, video.transform.parent);
		Assert.Contains("Not support multi Video", TestApp.Log);
		Assert.Equal(VideoPlayer.VideoState.error, second.m_videoState);
		Assert.Equal("ZALRAVIK_FAILED", Material(second));
		int at = video.getCurrentPosition();
		Host.RunFrames(3);
		// Three frames at 33 ms give 99; the refused clone stays at zero.
		Assert.Equal(at + 99, video.getCurrentPosition());
		Assert.Equal(0, second.getCurrentPosition());
	}

	[Fact]
	public void OnAndroidTheVideoIsShownAfterThePreparedMessage()
	{
		string url = Serve(out StubServer server);
		TestApp.Start("ARScene", "--appkey", "K", "--secret", "S", "--server", url);
		VideoPlayer video = Video;
		var javaSide = Host.EachFrame;
		// The saved callback is restored later to release the prepared message.
		Host.EachFrame = null;                                              // the Java side holds its message back
		Host.Frame();
		TestApp.zalravikStubSetSeen("cover", 1);
		// Waits only for the downloaded file; ten more frames then show the renderer stays off
		// without the message.
		Assert.True(TestApp.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "Video", "cover.mp4")), 60));
		Host.RunFrames(10);
		Assert.False(video.GetComponent<Renderer>().enabled);              // opened, not yet prepared

		Host.EachFrame = javaSide;                                          // onMediaPlayerPrepared
		Assert.True(TestApp.RunUntil(() => Shows(video, "ZALRAVIK_VIDEO"), 1));
		// The Android path reports a 960-wide texture, unlike the 320 seen on Windows.
		Assert.Equal(960, video.PlayMaterial.mainTexture.width);
		Assert.Equal(10000, video.getDuration());
		int at = video.getCurrentPosition();
		Host.RunFrames(3);
		Assert.Equal(at + 99, video.getCurrentPosition());
		server.Stop();
	}
}
