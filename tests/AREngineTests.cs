using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZALRAVIK.SDK.Util;

// Notes the tracking messages that reach the object it sits on (test helper).
public class TrackingMessages : MonoBehaviour
{
	/// <summary>
	/// Heard is static and shared by every instance and every test, so each test clears it before
	/// the messages it checks. Nothing here calls these private methods, so they are reached by
	/// name, and their names must match the messages sent.
	/// </summary>
	public static readonly List<string> Heard = new List<string>();
	void OnTargetFound(string name) => Heard.Add("OnTargetFound " + name);
	void OnTargetLost(string name) => Heard.Add("OnTargetLost " + name);
	void FoundTarget(ZalraVikTarget t) => Heard.Add("FoundTarget " + t.NFTDataName);
	void LostTarget(ZalraVikTarget t) => Heard.Add("LostTarget");
}

// The AR engine, image-target tracking, camera settings and the data-set
// list, through the example's ARScene on the native stand-ins, then the rules they rest on.
public class AREngineTests
{
	const string Model = "ImageTarget/Model";

	/// <summary>
	/// The given options are appended after the key and secret, so switches such as --platform can
	/// be added. The two frames give the engine time to open the camera before the test looks.
	/// </summary>
	static ZalraVikEngine StartAR(params string[] options)
	{
		TestApp.Start("ARScene", new[] { "--appkey", "K", "--secret", "S" }.Concat(options).ToArray());
		Host.RunFrames(2);
		return Object.FindObjectOfType<ZalraVikEngine>();
	}

	/// <summary>
	/// Counts cameras by name; if a restart left the old background camera behind, the count would
	/// be 2.
	/// </summary>
	static int Count(string name) => Object.FindObjectsOfType<Camera>().Count(c => c.name == name);
	static Camera ContentCamera => GameObject.Find("ZalraVikCamera/camera").GetComponent<Camera>();
	/// <summary>
	/// Reads the u of the background mesh's first vertex: 0 for the normal image and 1 when the
	/// image is flipped left to right.
	/// </summary>
	static float BackgroundLeftU => GameObject.Find("camera source 0").GetComponent<MeshFilter>().mesh.uv[0].x;

	static void Near(Vector3 expected, Vector3 actual) =>
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

	[Fact]
	public void EngineStartsTheCameraWithBackgroundAndCamerasAndPauseStopsIt()
	{
		ZalraVikEngine engine = StartAR();
		Assert.True(ZalraVikPlugin.zalravikIsOpen());
		Camera background = GameObject.Find("camera background").GetComponent<Camera>();
		Assert.True(background.enabled && background.orthographic);
		// 1 << 2 is 4, a mask that holds layer 2 alone.
		Assert.Equal(1 << 2, background.cullingMask);
		Assert.Equal(640, engine.CameraTexture.width);
		Assert.Same(engine.CameraTexture, GameObject.Find("camera source 0").GetComponent<Renderer>().sharedMaterial.mainTexture);
		// The content camera takes the tracker's projection (600 px focal length, 480 px high).
		Assert.Equal(2f, ContentCamera.depth);
		// Element [1,1] is the focal length over half the image height: 600 / 240 = 2.5.
		Assert.Equal(2.5f, ContentCamera.projectionMatrix[1, 1], 3);

		// Pausing closes the camera at once; after resuming, two frames reopen it without adding a
		// second background camera.
		Host.Pause();
		Assert.False(ZalraVikPlugin.zalravikIsOpen());
		Host.Resume();
		Host.RunFrames(2);
		Assert.True(ZalraVikPlugin.zalravikIsOpen());
		Assert.Equal(1, Count("camera background"));
	}

	[Fact]
	public void MissingAppKeyOrCameraDataShowsTheErrorDialogAndOkClosesIt()
	{
		TestApp.Start("ARScene");
		Host.Frame();
		Assert.Contains("AppKey and Secret cant be empty !", Host.ScreenText);
		Assert.False(ZalraVikPlugin.zalravikIsOpen());
		Host.Gui("OK");
		Assert.DoesNotContain("AppKey and Secret cant be empty !", Host.ScreenText);

		// Empty camera parameter data: the camera does not open.
		string res = Path.Combine(TestApp.Start("ARScene", "--appkey", "K", "--secret", "S"), "res");
		Directory.CreateDirectory(Path.Combine(res, "cameradata"));
		File.WriteAllBytes(Path.Combine(res, "cameradata", "artest_empty.bytes"), new byte[0]);
		Host.AddResourcesFolder(res);
		Object.FindObjectOfType<ZalraVikEngine>().cameraParam = "artest_empty";
		Host.Frame();
		Assert.Contains("Please check that you have a camera connected", Host.ScreenText);
		Assert.False(ZalraVikPlugin.zalravikIsOpen());
	}

	[Fact]
	public void SeenTargetShowsItsPlacedContentAndLossOrStoppedRecognitionHidesIt()
	{
		ZalraVikEngine engine = StartAR();
		GameObject target = GameObject.Find("ImageTarget");
		target.AddComponent<TrackingMessages>();
		engine.gameObject.AddComponent<TrackingMessages>();
		TrackingMessages.Heard.Clear();
		Assert.Null(GameObject.Find(Model));
		// On Android the target's files come out of the package into the cache.
		Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "ZalraVik", "books", "cover.fset3")));

		TestApp.zalravikStubSetSeen("cover", 1);
		Host.RunFrames(2);
		Assert.NotNull(GameObject.Find(Model));
		Assert.Contains("OnTargetFound cover", TrackingMessages.Heard);
		Assert.Contains("FoundTarget cover", TrackingMessages.Heard);
		// The stand-in's 200-wide target 400 ahead, shown 600 pixels wide: centred on the axis
		// 1200 ahead, its face (the content's up) towards the camera.
		Near(new Vector3(0, 0, 1200), target.transform.position);
		Near(Vector3.back, target.transform.up);

		TrackingMessages.Heard.Clear();
		TestApp.zalravikStubSetSeen("cover", 0);
		Host.RunFrames(2);
		Assert.Null(GameObject.Find(Model));
		Assert.Contains("OnTargetLost cover", TrackingMessages.Heard);
		Assert.Contains("LostTarget", TrackingMessages.Heard);

		TestApp.zalravikStubSetSeen("cover", 1);
		Host.RunFrames(2);
		Assert.NotNull(GameObject.Find(Model));
		// stopRecognition hides the content within one frame, even though the target is still
		// marked seen.
		engine.stopRecognition();
		Host.Frame();
		Assert.Null(GameObject.Find(Model));
	}

	[Fact]
	public void FullScreenContentIsCentredAndScaledToFillTheScreen()
	{
		StartAR();
		GameObject target = GameObject.Find("ImageTarget");
		target.GetComponent<ZalraVikTarget>().PlayFullScreen = true;
		target.GetComponent<ZalraVikBaseObjectMonoBehaviour>().PlayFullScreen = true;
		TestApp.zalravikStubSetSeen("books", 1);
		Host.RunFrames(2);
		Near(new Vector3(0, 0, 750), target.transform.position);
		// A 4:3 target on a 1280x720 screen: its width fills the short side, 720 / 540.
		Assert.Equal(4f / 3, target.transform.localScale.x, 3);
		Assert.Equal(1f, target.transform.localScale.y);
	}

	[Fact]
	public void FrontCameraAndMirrorRestartTheEngineWithTheContentFlipped()
	{
		ZalraVikEngine engine = StartAR();
		// A positive [0,0] is the unflipped projection. The front camera makes it negative to
		// mirror the content, and turning on the background mirror flips both the projection and
		// the background back.
		Assert.True(ContentCamera.projectionMatrix[0, 0] > 0);
		Assert.Equal(0f, BackgroundLeftU);
		engine.resetCameraDirection(ZalraVikEngine.DeviceDirection.CAMERA_DEFAULT); // DEFAULT is BACK: no restart
		Assert.False(ZalraVikEngine.ContentFlipH);

		engine.resetCameraDirection(ZalraVikEngine.DeviceDirection.CAMERA_FRONT);
		Host.RunFrames(2);
		Assert.Equal(ZalraVikEngine.DeviceDirection.CAMERA_FRONT, engine.CameraDirection);
		Assert.True(ZalraVikPlugin.zalravikIsOpen());
		Assert.True(ContentCamera.projectionMatrix[0, 0] < 0);
		Assert.Equal(1f, BackgroundLeftU);
		Assert.Equal(1, Count("camera background"));

		engine.setBackgroundMirror(true);
		Host.RunFrames(2);
		Assert.True(ZalraVikPlugin.zalravikIsOpen());
		Assert.True(ContentCamera.projectionMatrix[0, 0] > 0);
		Assert.Equal(0f, BackgroundLeftU);

		engine.SetMultiMode(true);
		Assert.True(ZalraVikPlugin.zalravikGetNFTMultiMode());

		// Off the phones the direction stays.
		engine = StartAR("--platform", "WindowsEditor");
		engine.resetCameraDirection(ZalraVikEngine.DeviceDirection.CAMERA_FRONT);
		Assert.Equal(ZalraVikEngine.DeviceDirection.CAMERA_BACK, engine.CameraDirection);
	}

	[Fact]
	public void DataSetListHoldsTheSetsWithAFolderAndTheirTargetsWithAKeyFile()
	{
		string root = Path.Combine(Path.GetTempPath(), "artest-" + Path.GetRandomFileName());
		string sets = Path.Combine(root, "ZalraVik");
		Directory.CreateDirectory(Path.Combine(sets, "books"));
		// Both sets share one list of two targets, but toys has no folder and back has no .db key
		// file. So only books with cover is listed, after the "----" entry that comes first.
		string xml = "<KeyItemList><KeyItem name=\"cover\" width=\"600\" height=\"800\" extName=\"jpg\"/>"
			+ "<KeyItem name=\"back\" width=\"600\" height=\"800\" extName=\"jpg\"/></KeyItemList>";
		File.WriteAllText(Path.Combine(sets, "books.xml"), xml);
		File.WriteAllText(Path.Combine(sets, "toys.xml"), xml);
		File.WriteAllText(Path.Combine(sets, "books", "cover.db"), "key");
		Application.streamingAssetsPath = root;

		LoadDataSetHelper helper = LoadDataSetHelper.GetInstance();
		helper.LoadData();
		Assert.Equal(new[] { "----", "books" }, helper.DataSet.Keys);
		TargetInfo cover = Assert.Single(helper.DataSet["books"]);
		Assert.Equal("cover", cover.name);
		Assert.Equal("jpg", cover.extension);
		// Sizes from the XML arrive divided by 100, so 600 by 800 gives 6 by 8.
		Assert.Equal(6f, cover.width, 4);
		Assert.Equal(8f, cover.height, 4);
	}

	[Fact]
	public void BestRatioHalvesTheShortEdgeWhileItIsTwiceTheAskedOne()
	{
		ZalraVikEngine engine = StartAR();
		// For 640x480 the short edge 480 is at least twice 240, so it halves to 240 and stops,
		// giving 2. For 1080x1920, 1080 halves to 540 and again to 270, giving 4. Short edges of
		// 300 and 0 are under 480, giving 1.
		Assert.Equal(2, engine.calculateBestRatio(640, 480, 240));
		Assert.Equal(2, engine.calculateBestRatio(1280, 720, 240));
		Assert.Equal(4, engine.calculateBestRatio(1080, 1920, 240));
		Assert.Equal(1, engine.calculateBestRatio(400, 300, 240));
		Assert.Equal(1, engine.calculateBestRatio(0, 0, 240));
	}

	[Fact]
	public void FullScreenRatioFillsTheShortSideOrFollowsTheScreenForWideTargets()
	{
		Host.Reset();
		Screen.width = 1280; Screen.height = 720;
		ZalraVikTarget target = new GameObject("t").AddComponent<ZalraVikTarget>();
		target.NFTWidth = 3; target.NFTHeight = 4;
		// A 3:4 target is narrower than the 16:9 screen and gives 3/4 = 0.75; a 4:1 target is
		// wider and gives the screen's 1280/720.
		Assert.Equal(0.75f, ZalraVikBaseObjectMonoBehaviour.getFullScreenRatio(target), 4);
		target.NFTWidth = 4; target.NFTHeight = 1;
		Assert.Equal(1280f / 720, ZalraVikBaseObjectMonoBehaviour.getFullScreenRatio(target), 4);
	}

	[Fact]
	public void TargetWithoutDataFilesLoadsNothingAndIsNeverSeen()
	{
		foreach (string platform in new[] { "Android", "WindowsEditor" })
		{
			TestApp.Start("ARScene", "--appkey", "K", "--secret", "S", "--platform", platform);
			ZalraVikTarget target = Object.FindObjectOfType<ZalraVikTarget>();
			target.NFTDataName = "nothere";
			TestApp.zalravikStubSetSeen("books", 1);
			// This runs three frames on both an Android and an editor platform: a missing data
			// name must neither show the target nor copy any file into the cache.
			Host.RunFrames(3);
			Assert.False(target.Visible);
			Assert.Null(GameObject.Find(Model));
			Assert.Empty(Directory.GetFiles(Application.temporaryCachePath, "nothere*", SearchOption.AllDirectories));
		}
	}

	[Fact]
	public void MovementPlacesObjectsRelativeToThePovOrScaledWithoutOne()
	{
		StartAR();
		ZalraVikBaseObjectMovement pov = ZalraVikBaseObjectMovement.get(new GameObject("pov"));
		ZalraVikBaseObjectMovement other = ZalraVikBaseObjectMovement.get(new GameObject("other"));
		pov.isPovObject = pov.isRelateActive = other.isRelateActive = true;
		// The POV pose turns forward (0,0,1) into (1,0,0). Its inverse maps the camera's origin to
		// (0,0,-10) with that turn undone, which is (10,0,0). It maps the other object's offset
		// (5,0,0) to (0,0,5).
		pov.setTransform(Matrix4x4.TRS(new Vector3(0, 0, 10), Quaternion.Euler(0, 90, 0), Vector3.one), 1f);
		other.setTransform(Matrix4x4.TRS(new Vector3(5, 0, 10), Quaternion.identity, Vector3.one), 2f);
		Host.RunFrames(2);
		// The POV stays; the camera and the other object are placed from it: other = inverse(pov pose) * its pose.
		Near(Vector3.zero, pov.transform.position);
		Near(new Vector3(10, 0, 0), GameObject.Find("ZalraVikCamera").transform.position);
		Near(new Vector3(0, 0, 5), other.transform.position);

		pov.isPovObject = false;
		ZalraVikBaseObjectMovement.setPov(null);
		Host.Frame();
		// With no POV, the other pose is used as it is and scaled by its factor of 2, so (5,0,10)
		// becomes (10,0,20).
		Near(new Vector3(10, 0, 20), other.transform.position);
	}
}
