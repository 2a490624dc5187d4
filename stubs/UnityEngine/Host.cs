// Stand-in for the Unity engine: the host, i.e. the part of Unity that loads scenes, runs frames and
// feeds the user's input. The example (example/) and the tests drive the program through it; the
// console loop reads one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static Func<string, string, object[], object> JavaHandler;
        public static Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>();
        // The phone's side between frames (e.g. its Java side's UnitySendMessage), run before each frame.
        public static Action EachFrame;
        public static List<string> ScreenText => GUI.lastFrame;

        internal static object Java(string className, string method, object[] args)
        {
            if (JavaHandler == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return JavaHandler(className, method, args ?? new object[0]);
        }

        // ---------------- setup ----------------
        public static void Reset()
        {
            Engine.Clear();
            Resources.ClearCache();
            Resources.folders.Clear();   // part of the host's setup: added again, in order, after a reset
            PlayerPrefs.Unload();
            Input.Release();
            Input.mouse = Vector3.zero;
            GUI.lastFrame = new List<string>();
            GUI.pressed = null;
            Time.timeScale = 1f;
            Application.quitRequested = false;
            Application.loadedLevelName = "";
        }
        public static void AddResourcesFolder(string path)
        {
            string full = Path.GetFullPath(path);
            if (!Resources.folders.Contains(full)) Resources.folders.Add(full);
        }
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        // ---------------- running ----------------
        public static void LoadScene(string name) => Engine.LoadScene(name);
        public static void Frame() => RunFrame(null);
        public static void RunFrames(int n) { for (int i = 0; i < n && !Application.quitRequested; i++) Frame(); }
        public static void RunSeconds(float s) => RunFrames((int)Math.Ceiling(s / Engine.FrameTime - 1e-4));

        sealed class Pointer
        {
            public Vector3 mouse;
            public bool down, held, up;
            public Touch[] touches;
            public GameObject target;
            public Action atStart;
        }
        static void RunFrame(Pointer p)
        {
            if (p != null) { Input.Set(p.mouse, p.down, p.held, p.up, p.touches); Engine.pointerTarget = p.target; }
            else { Input.Release(); Engine.pointerTarget = null; }
            Engine.beforeUpdate = p?.atStart;
            EachFrame?.Invoke();
            try { Engine.Frame(); }
            finally { Engine.beforeUpdate = null; }
            // A little real time a frame, so transfers on other threads move on as game time passes.
            System.Threading.Thread.Sleep(2);
        }
        static Touch MakeTouch(int id, Vector2 pos, Vector2 delta, TouchPhase phase) =>
            new Touch { fingerId = id, position = pos, rawPosition = pos, deltaPosition = delta, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
        // One pointer pressed on the first frame and released on the second.
        static void PressAndRelease(Vector3 pos, GameObject target, Action onDown, Action onUp)
        {
            RunFrame(new Pointer { mouse = pos, down = true, held = true, target = target, atStart = onDown, touches = new[] { MakeTouch(0, pos, Vector2.zero, TouchPhase.Began) } });
            RunFrame(new Pointer { mouse = pos, up = true, target = target, atStart = onUp, touches = new[] { MakeTouch(0, pos, Vector2.zero, TouchPhase.Ended) } });
        }
        static Vector3 Center => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        static Vector3 ScreenPosition(GameObject go)
        {
            if (go.transform is RectTransform) return new Vector3(go.transform.position.x, go.transform.position.y, 0f);
            var cam = Camera.main;
            if (cam == null) foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && (cam == null || c.depth > cam.depth)) cam = c;
            if (cam == null) return Center;
            var p = cam.WorldToScreenPoint(go.transform.position);
            return p.z > 0 ? new Vector3(p.x, p.y, 0f) : Center;
        }
        static GameObject FindOrSay(string command, string path)
        {
            var go = GameObject.Find(path);
            if (go == null) Console.WriteLine(command + ": no active object " + path);
            return go;
        }

        // ---------------- input ----------------
        public static void Click(string path)
        {
            var go = FindOrSay("click", path);
            if (go == null) return;
            var button = go.GetComponent<Button>();
            if (button == null) { Console.WriteLine("click: " + path + " has no Button"); return; }
            // Unity would route the click through the event system's raycast, but here onClick is
            // called directly at the start of the release frame, whatever covers the button. The
            // button must still exist and be active, enabled and interactable at that point.
            PressAndRelease(ScreenPosition(go), go, null, () =>
            {
                if (Object.IsNull(button) || !button.isActiveAndEnabled || !button.interactable) { Console.WriteLine("click: " + path + " is not interactable"); return; }
                try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            });
        }
        // The object gets a BoxCollider if it has no Collider, so that Physics.Raycast can report it.
        public static void Tap(string path)
        {
            var go = FindOrSay("tap", path);
            if (go == null) return;
            if (go.GetComponent<Collider>() == null) go.AddComponent<BoxCollider>();
            // These messages go straight to the object by SendMessage, not through a raycast from
            // the pointer as in Unity. A hidden object still gets them, and OnMouseUpAsButton
            // follows every release.
            PressAndRelease(ScreenPosition(go), go,
                () => { if (go) go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver); },
                () => { if (go) { go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver); go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver); } });
        }
        public static void Touch(float x, float y) => PressAndRelease(new Vector3(x, y, 0f), null, null, null);

        const int Steps = 8;
        // One finger (and the mouse) moves by (dx, dy) over `steps` frames (8 when left out),
        // between a press and a release frame.
        public static void Drag(float dx, float dy, int steps = Steps)
        {
            Vector2 d = new Vector2(dx, dy), start = (Vector2)Center - d / 2f, step = d / steps;
            for (int i = 0; i <= steps + 1; i++)
            {
                var phase = i == 0 ? TouchPhase.Began : i <= steps ? TouchPhase.Moved : TouchPhase.Ended;
                Vector2 pos = start + step * Math.Min(i, steps);
                Vector2 delta = phase == TouchPhase.Moved ? step : Vector2.zero;
                RunFrame(new Pointer { mouse = pos, down = i == 0, held = i <= steps, up = i > steps, touches = new[] { MakeTouch(0, pos, delta, phase) } });
            }
        }
        // Two fingers around the centre spread by `scale` and turn by `degrees` (counter-clockwise).
        public static void Pinch(float scale, float degrees)
        {
            float r0 = Math.Min(Screen.width, Screen.height) / 6f;
            Vector2 c = Center, p0 = Vector2.zero, p1 = Vector2.zero;
            for (int i = 0; i <= Steps + 1; i++)
            {
                var phase = i == 0 ? TouchPhase.Began : i <= Steps ? TouchPhase.Moved : TouchPhase.Ended;
                float t = Math.Min(i, Steps) / (float)Steps;
                float r = r0 * (1f + (scale - 1f) * t), a = degrees * t * Mathf.Deg2Rad;
                Vector2 off = new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
                Vector2 n0 = c + off, n1 = c - off;
                Vector2 d0 = i == 0 ? Vector2.zero : n0 - p0, d1 = i == 0 ? Vector2.zero : n1 - p1;
                p0 = n0; p1 = n1;
                RunFrame(new Pointer { mouse = n0, down = i == 0, held = i <= Steps, up = i > Steps, touches = new[] { MakeTouch(0, n0, d0, phase), MakeTouch(1, n1, d1, phase) } });
            }
        }
        public static void Gui(string caption)
        {
            GUI.pressed = caption;
            RunFrame(null);
            GUI.pressed = null;
            RunFrame(null);
        }
        public static void Pause() => Engine.Broadcast("OnApplicationPause", true);
        public static void Resume() => Engine.Broadcast("OnApplicationPause", false);
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            foreach (var go in Engine.SceneObjects())
                if (go.transform.parent == null) Engine.DestroyNow(go);
        }
        // UnitySendMessage of the phone's native side: a message to the active object with that name.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var go = GameObject.Find(objectName);
            if (go == null) Console.WriteLine("UnitySendMessage: no active object " + objectName);
            else go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------- reading the screen ----------------
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== " + Application.loadedLevelName + " (frame " + Time.frameCount + ", " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s) ==");
            void Walk(Transform t, string path)
            {
                var go = t.gameObject;
                if (!go.activeInHierarchy) return;
                path = path == null ? go.name : path + "/" + go.name;
                sb.Append(path);
                foreach (var c in go.components)
                {
                    if (c.destroyed) continue;
                    switch (c)
                    {
                        case Text x when x.enabled: sb.Append("  text \"" + (x.text ?? "").Replace("\n", "\\n") + "\""); break;
                        case Image x when x.enabled: sb.Append("  sprite " + (x.sprite != null ? x.sprite.name : "none")); break;
                        case Button x when x.enabled && x.interactable: sb.Append("  [button]"); break;
                        case AudioSource x when x.Describe() != null: sb.Append("  playing " + x.Describe()); break;
                        case Animator x when x.Describe() != null: sb.Append("  animating " + x.Describe()); break;
                        case Renderer x:
                            sb.Append("  renderer " + (x.enabled ? "on" : "off"));
                            var m = x.sharedMaterial;
                            if (m != null) sb.Append(" material " + m.name + (m.mainTexture != null ? " (" + Picture(m.mainTexture) + ")" : ""));
                            break;
                    }
                }
                sb.AppendLine();
                foreach (var child in t.Children()) Walk(child, path);
            }
            foreach (var go in Engine.SceneObjects()) if (go.transform.parent == null) Walk(go.transform, null);
            if (ScreenText.Count > 0)
            {
                sb.AppendLine("== GUI ==");
                foreach (var s in ScreenText) sb.AppendLine(s);
            }
            return sb.ToString();
        }

        // A texture by name; an unnamed one a script fills (a video frame, the camera image) by its size and centre colour.
        static string Picture(Texture t)
        {
            if (t.name != "" || !(t is Texture2D x)) return t.name;
            Color32 c = x.GetPixel(x.width / 2, x.height / 2);
            return x.width + "x" + x.height + " #" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        // ---------------- console ----------------
        public static void RunConsole(TextReader input, string startScene)
        {
            LoadScene(startScene);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOf(' ');
                string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                try
                {
                    if (cmd == "quit") break;
                    Run(cmd, arg);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad arguments: " + line); }
                if (Application.quitRequested) break;
            }
            Quit();
        }
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static void Run(string cmd, string arg)
        {
            string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (cmd)
            {
                case "wait": RunSeconds(F(a[0])); break;
                case "frames": RunFrames(int.Parse(a[0], CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "tap": Tap(arg); break;
                case "touch": Touch(F(a[0]), F(a[1])); break;
                case "drag": Drag(F(a[0]), F(a[1]), a.Length > 2 ? int.Parse(a[2], CultureInfo.InvariantCulture) : Steps); break;
                case "pinch": Pinch(F(a[0]), F(a[1])); break;
                case "gui": Gui(arg); break;
                case "pause": Pause(); break;
                case "resume": Resume(); break;
                case "show": Console.Write(Show()); break;
                case "pose": // where an object is: local position, rotation (Euler) and scale
                    var po = FindOrSay("pose", arg);
                    if (po != null) Console.WriteLine(arg + "  at " + po.transform.localPosition.ToString("F2") + " turned " + po.transform.localEulerAngles.ToString("F0") + " scale " + po.transform.localScale.ToString("F2"));
                    break;
                default:
                    if (Commands != null && Commands.TryGetValue(cmd, out var action)) action(arg);
                    else Console.WriteLine("unknown command: " + cmd);
                    break;
            }
        }
    }
}
