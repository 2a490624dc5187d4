// The scenes the scripts load by name, built in code as the Unity editor would have saved them:
// objects, names, hierarchy, components and the field values the scripts look up.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("LoadScene", LoadScene);
        Host.RegisterScene("ARScene", ARScene);
        Host.RegisterScene("SelectScene", () => { });   // the phone's own screen takes over
        Host.RegisterScene("GameScene", GameScene);
        Host.RegisterScene("UFOScene", UFOScene);
    }

    // ---- helpers ----

    // An object under parent with those components; under a UI object it is a UI object too (RectTransform).
    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent is RectTransform) go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, params Type[] components)
    {
        return Obj(name, parent == null ? null : parent.transform, components);
    }

    // A UI button (Button with its Image) and an optional script of its own.
    static GameObject Btn(string name, GameObject parent, params Type[] scripts)
    {
        GameObject b = Obj(name, parent, typeof(Image), typeof(Button));
        foreach (Type t in scripts) b.AddComponent(t);
        return b;
    }

    static GameObject CanvasRoot() => Obj("Canvas", (Transform)null, typeof(RectTransform), typeof(Canvas));

    static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    // The AR camera rig: "ZalraVikCamera" with its child "camera" (Camera, ZalraVikCamera).
    static GameObject ArCamera(params Type[] components)
    {
        GameObject rig = Obj("ZalraVikCamera", (Transform)null, components);
        Obj("camera", rig, typeof(Camera), typeof(ZalraVikCamera));
        return rig;
    }

    // ---- LoadScene: the start dispatch with its progress text ----

    static void LoadScene()
    {
        GameObject canvas = CanvasRoot();
        GameObject progress = Obj("Progress", canvas, typeof(Text));
        canvas.AddComponent<BraroTo>().progress = progress.GetComponent<Text>();
    }

    // ---- ARScene: the scan screen ----

    const string DataSet = "books", Target = "cover";
    public const string Video = "Video";   // the target's video object, told by the Java side when its clip is prepared

    static void ARScene()
    {
        GameObject rig = ArCamera(typeof(ZalraVikEngine), typeof(ZalraVikTargetManager));
        ZalraVikEngine engine = rig.GetComponent<ZalraVikEngine>();
        engine.cameraParam = "camera_para";
        engine.AppKey = Program.AppKey;
        engine.Secret = Program.Secret;

        // One image target from example/StreamingAssets/ZalraVik/books (books.xml names "cover", 600x800).
        GameObject target = Obj("ImageTarget", (Transform)null, typeof(ZalraVikTarget), typeof(ZalraVikBaseObjectMonoBehaviour));
        ZalraVikTarget t = target.GetComponent<ZalraVikTarget>();
        t.NFTDataSetName = DataSet;
        t.NFTDataName = Target;
        t.NFTPixelWidth = 600;
        t.NFTPixelHeight = 800;
        Obj("Model", target, typeof(MeshFilter), typeof(MeshRenderer));
        // Its video: the clip example/StreamingAssets/cover.mp4, or with --server the web one at <server>/video/cover.mp4.
        VideoPlayer video = Obj(Video, target, typeof(MeshFilter), typeof(MeshRenderer), typeof(VideoPlayer)).GetComponent<VideoPlayer>();
        video.m_localPath = "cover.mp4";
        video.m_webUrl = Program.Server?.TrimEnd('/') + "/video/cover.mp4";
        video.m_isLocal = Program.Server == null;
        video.m_isLoop = video.m_autoPlay = true;

        GameObject canvas = CanvasRoot();
        GameObject ray = Obj("Ray", canvas, typeof(Image), typeof(RayMoving));
        GameObject exit = Btn("Exit", canvas);
        GameObject tools = Obj("Tools", canvas);
        GameObject takePhoto = Btn("TakePhoto", tools);
        GameObject album = Btn("PhotoAlbum", tools);
        GameObject photograph = Btn("Photograph", tools);
        GameObject direction = Btn("CameraDirection", tools);
        GameObject reset = Btn("Reset", tools);
        GameObject exitButton = Btn("ExitButton", canvas, typeof(ExitButton));

        ARUIManage ui = canvas.AddComponent<ARUIManage>();
        ui.ZalraVikCamera = rig;
        ui.exitButton = exit;
        ui.photoAlbumButton = album;
        ui.photographButton = photograph;
        ui.ray = ray;
        ui.Tools = tools;
        ui.cameraDirectionButton = direction;
        ui.resetButton = reset;
        ui.takePhotoButton = takePhoto;
        ui.UIButton = new[] { exit, tools, exitButton };
        // The photo service is the server stand-in on this machine (port 8090 unless --server says).
        ui.screenShotURL = (Program.Server ?? "http://127.0.0.1:8090").TrimEnd('/') + new Uri(ui.screenShotURL).PathAndQuery;

        GameObject reporter = Obj("Reporter", (Transform)null, typeof(Reporter));
        reporter.AddComponent<ReporterGUI>();
    }
}
