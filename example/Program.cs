// The start: does the host's part that Unity does on a phone (platform, paths, Resources folders,
// the phone's Java side, the scenes), then runs the console host. No logic of the program is here.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Program
{
    public const string JavaClass = "com.braroto.utils.unity.SDKUtil";

    // Options of the command line, read by the scene builders. --server is the base address of the
    // server stand-ins (http://127.0.0.1:8090 by default): the scan screen's photo upload goes there, at the
    // path of ARUIManage.screenShotURL. The sign-in address comes from Resources/zalravikConfig.
    public static string AppKey = "", Secret = "", Server, LaunchParameter;

    public static int Main(string[] args)
    {
        string scene = Setup(args);
        if (scene == null) return 2;
        Host.RunConsole(Console.In, scene);
        return 0;
    }

    // Everything but the console: the tests start the program through this too. Gives the first
    // scene, or null when the options are wrong.
    public static string Setup(params string[] args)
    {
        string platform = "Android", scene = "LoadScene", data = "data";
        AppKey = Secret = ""; Server = LaunchParameter = null;
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            bool option = a.StartsWith("--") && i + 1 < args.Length;
            switch (option ? a : "")
            {
                case "--platform": platform = args[++i]; break;
                case "--scene": scene = args[++i]; break;
                case "--data": data = args[++i]; break;
                case "--server": Server = args[++i]; break;
                case "--appkey": AppKey = args[++i]; break;
                case "--secret": Secret = args[++i]; break;
                default:
                    if (a.StartsWith("--")) { Console.Error.WriteLine("unknown or incomplete option " + a); return null; }
                    LaunchParameter = a; break;
            }
        }
        if (!Enum.TryParse(platform, true, out RuntimePlatform p))
        {
            Console.Error.WriteLine("unknown platform " + platform + " (e.g. Android, IPhonePlayer, WindowsEditor, OSXEditor)");
            return null;
        }

        string root = ProjectRoot();
        data = Path.GetFullPath(data);
        string streaming = Path.Combine(root, "example", "StreamingAssets");
        Application.platform = p;
        Application.dataPath = Dir(data, "app");
        Application.persistentDataPath = Dir(data, "files");
        Application.temporaryCachePath = Dir(data, "cache");
        // On a phone the StreamingAssets of an Android build sit inside the package: a URL.
        Application.streamingAssetsPath = p == RuntimePlatform.Android ? "jar:file://" + streaming : streaming;

        // The example's own settings first, so they take precedence over the shipped ones.
        Host.AddResourcesFolder(Path.Combine(root, "example", "Resources"));
        Host.AddResourcesFolder(Path.Combine(root, "ZALRAVIK", "Resources"));
        Host.AddResourcesFolder(Path.Combine(root, "App", "Resources"));

        Host.JavaHandler = JavaSide;
        // The media player's Java side: once a source is prepared it tells the video's object.
        Host.EachFrame = () => { if (p == RuntimePlatform.Android && gallevexStubTakePreparePending() != 0) Host.UnitySendMessage(Scenes.Video, "onMediaPlayerPrepared", ""); };
        // What the phone's camera sees: "see cover" / "lose cover" (a target's data name or data-set name).
        Host.Commands["see"] = name => zalravikStubSetSeen(name, 1);
        Host.Commands["lose"] = name => zalravikStubSetSeen(name, 0);
        Scenes.Register();
        return scene;
    }

    // The tracking stand-in's extra export (stubs/native/ZalraVik.c): which target the camera sees.
    [DllImport("ZalraVik")] static extern void zalravikStubSetSeen(string name, int on);
    // The media stand-in's extra export (stubs/native/GalleVex.c): 1 once for each prepared source.
    [DllImport("GalleVex")] static extern int gallevexStubTakePreparePending();

    // The phone's Java side of com.braroto.utils.unity.SDKUtil.
    static object JavaSide(string className, string method, object[] args)
    {
        if (className == JavaClass && method == "getUnityParameter") return LaunchParameter;
        if (className == JavaClass && method == "_ShowWndTest") { Console.WriteLine("window " + args[0]); return null; }
        Console.WriteLine("java: no answer for " + className + "." + method);
        return null;
    }

    static string Dir(string parent, string name)
    {
        string d = Path.Combine(parent, name);
        Directory.CreateDirectory(d);
        return d;
    }

    // The folder holding Assembly-CSharp.csproj: above the executable, else above this source file.
    static string ProjectRoot([CallerFilePath] string source = "")
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(source), Directory.GetCurrentDirectory() })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj"))) return d.FullName;
        throw new DirectoryNotFoundException("Assembly-CSharp.csproj not found above " + AppContext.BaseDirectory);
    }
}
