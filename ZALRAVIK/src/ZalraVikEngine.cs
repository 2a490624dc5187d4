/*
 * Runs a camera-based image-recognition AR session as a Unity component: it starts the native
 * plugin with a per-platform camera configuration and calibration bytes, draws the camera image on
 * a background quad, and handles authentication and cloud-loaded targets. Awake initialises the
 * plugin and checks the key and secret, Start applies recognition modes, loads scene targets,
 * calls StartAR and begins authentication, and StartAR, pauseAR and StopAR open and release the
 * camera. The `_running` flag guards these calls and the Android camera open state. Static flip
 * and rotate flags derived from screen orientation are shared by the background mesh, the
 * background camera projection and the mirroring and direction switches. Cloud success loads an
 * AssetBundle prefab from disk, after which every scene target is reloaded.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


public partial class ZalraVikEngine : MonoBehaviour
{
    /// <summary>
    /// loadConfig overwrites this from the isDebug entry in zalravikConfig. When true, Update
    /// counts FPS and OnGUI shows the FPS and version overlays.
    /// </summary>
    public static bool ISDEBUG = false;
    /// <summary>
    /// When false, StartAR appends " -format=BGRA" to the Android and iOS camera configuration
    /// strings.
    /// </summary>
    private bool AllowNonRGBCamera = false;
    /// <summary>
    /// Awake and StartAR treat a null or empty AppKey or Secret as fatal for the session; Start and
    /// OnSuccess pass them trimmed to Oauth and the crash log upload.
    /// </summary>
    public string AppKey;
    public string Secret;
    /// <summary>
    /// Changed here only by useZalraVikCloudReco; nothing else in this class reads it.
    /// </summary>
    public bool useCloudRecognition = false;
    /// <summary>
    /// Replaced in Start with a new CloudReco bound to this engine, so any inspector value is
    /// overwritten.
    /// </summary>
    public CloudReco cloudReco;
    [HideInInspector]
    public bool MultiMode = false;
	[HideInInspector]
	public int maxImageNum = 1;
	/// <summary>
	/// resetCameraDirection maps CAMERA_DEFAULT to CAMERA_BACK, and openAndroidCamera opens index 1
	/// only for CAMERA_FRONT and index 0 for the others.
	/// </summary>
	public enum DeviceDirection
	{
        CAMERA_DEFAULT = 0,
        CAMERA_BACK,
        CAMERA_FRONT
    }
    public DeviceDirection CameraDirection = DeviceDirection.CAMERA_BACK;
    /// <summary>
    /// Cast to int for the Android preview call, and also picks the iOS preset in
    /// setiOSCameraOption.
    /// </summary>
    private DeviceMode CameraMode;

    public enum DeviceMode
    {
        MODE_OPTIMIZE_DEFAULT = 0,
        MODE_OPTIMIZE_SPEED,
        MODE_OPTIMIZE_QUALITY
    }

    /// <summary>
    /// StartAR casts the plugin's integer error code to this enum, so the values must keep matching
    /// the plugin's codes; only DEVICE_UNAVAILABLE gets its own dialog text.
    /// </summary>
    public enum ZalraVik_ERROR
    {
        ZalraVik_ERROR_NONE = 0,// /**< No error */
        ZalraVik_ERROR_GENERIC = -1,// /**< Generic error */
        ZalraVik_ERROR_OUT_OF_MEMORY = -2,// /**< Out of memory error */
        ZalraVik_ERROR_OVERFLOW = -3,// /**< Overflow error */
        ZalraVik_ERROR_NODATA = -4,// /**< No data error */
        ZalraVik_ERROR_IOERROR = -5,// /**< IO error */
        ZalraVik_ERROR_EOF = -6,// /**< End-of-file error */
        ZalraVik_ERROR_TIMEOUT = -7,// /**< Timeout error */
        ZalraVik_ERROR_INVALID_COMMAND = -8,// /**< Invalid command error */
        ZalraVik_ERROR_INVALID_ENUM = -9,// /**< Invalid enum error */
        ZalraVik_ERROR_THREADS = -10,// /**< Threads error */
        ZalraVik_ERROR_FILE_NOT_FOUND = -11,
        ZalraVik_ERROR_LENGTH_UNAVAILABLE = -12,
        ZalraVik_ERROR_DEVICE_UNAVAILABLE = -13,
        ZalraVik_ERROR_NO_APPKEY_OR_SECRET = -14,
    }

    /// <summary>
    /// configDirection and setBackgroundMirror mirror by toggling ContentFlipV when the content is
    /// rotated 90 degrees, and ContentFlipH otherwise.
    /// </summary>
    public bool MirrorBackground = false;
    /// <summary>
    /// These four modes are sent to the plugin in Start, and FarRecognitionMode is the only one
    /// applied on every platform.
    /// </summary>
    private bool FarRecognitionMode = false;
    private bool TiltRecognitionMode = false;
    private bool TargetHorizontal = false;
    private bool SensorFusionMode = false;
	[HideInInspector]
	public bool useSpliteScreen = false;
	[HideInInspector]
	public bool spliteFullScreen = false;

	/// <summary>
	/// Right-eye background camera used by ConfigureViewports in split screen and destroyed in
	/// DestroyCameraBackground.
	/// </summary>
	private Camera m_rightCameraBackGround;
	private GameObject m_rightCameraBgObj;
    private const string TAG = "ZalraVikEngine";
    /// <summary>
    /// Set by FoundTarget and cleared by LostTarget.
    /// </summary>
    private bool isReco = false;
    /// <summary>
    /// Authentication failure text that OnFailed sets after the last retry; OnGUI draws it only
    /// when it is non-empty and _sceneConfigForCamera is true.
    /// </summary>
    private string comment = "";
    /// <summary>
    /// Random screen position for the failure text chosen in OnFailed; OnGUI resets an axis to 0
    /// when the text would run off the screen.
    /// </summary>
    private int commentX = 0;
    private int commentY = 0;
    /// <summary>
    /// Algorithm version reported by the plugin after a successful zalravikInit.
    /// </summary>
    private string _version;

    public Texture2D CameraTexture
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get { return (_cameraTexture); }
    }

	/// <summary>
	/// True only between a successful zalravikStartBackgroundCamera in StartAR and the next StopAR
	/// or pauseAR; StartAR returns early when it is set and the stop calls return early when it is
	/// not.
	/// </summary>
	private bool _running = false;
	/// <summary>
	/// Records that a pause interrupted a running session, so OnApplicationPause restarts AR on
	/// resume only in that case.
	/// </summary>
	private bool _runOnUnpause = false;
	/// <summary>
	/// StartAR resets this and its logged companion to false.
	/// </summary>
	private bool _sceneConfigForCamera = false;
	private bool _directionConfigCamera = false;
	private bool _sceneConfigForCameraWaitingMessageLogged = false;
    /// <summary>
    /// When no camera background is shown, this chooses between a Color32 pixel buffer and a Color
    /// pixel buffer in CreateCameraBackgroundMesh.
    /// </summary>
    private bool _useColor32 = false;

    /// <summary>
    /// Name of a TextAsset under Resources/cameradata whose bytes StartAR hands to the plugin; if
    /// the asset is missing StartAR returns false before the camera starts.
    /// </summary>
    public string cameraParam;

    /// <summary>
    /// Per-platform camera option strings picked in StartAR; the iOS string is rebuilt by
    /// setiOSCameraOption on every start.
    /// </summary>
    private string cameraConfigMacOSX = string.Empty;
	private string cameraConfigiOS = string.Empty;
	private string cameraConfigWindows = string.Empty;
    private string cameraConfigWindowsStore = string.Empty;
	private string cameraConfigAndroid = string.Empty;

	/// <summary>
	/// Layer index for the background quad; a background camera renders only this layer because its
	/// culling mask is 1 &lt;&lt; layer, which is 4 for layer 2.
	/// </summary>
	private int backgroundLayer = 2;
	/// <summary>
	/// Passed unchanged to every ZalraVikCamera in ConfigureForegroundCameras.
	/// </summary>
	private Matrix4x4 _cameraProjectionMatrix = default (Matrix4x4);
    public static float[] originProjectMatrix;
    public static Matrix4x4 projectMatrix;
	private int _cameraWidth = 0;
	private int _cameraHeight = 0;
    /// <summary>
    /// Size of the most recent background texture, written by CreateCameraBackgroundMesh.
    /// </summary>
    private int textureWidth;
    private int textureHeight;
	/// <summary>
	/// UpdateTexture copies each new frame into whichever of these two buffers is non-null,
	/// checking the Color32 buffer first.
	/// </summary>
	private Color32[] _cameraColor32Array = null;
	private Color[] _cameraColorArray = null;
	private Material _cameraMaterial = null;
	private Texture2D _cameraTexture = null;
	/// <summary>
	/// Downscaled texture sized by structureColor32ForCloud, whose shorter edge is brought under
	/// twice 240 pixels.
	/// </summary>
	private Texture2D _smallCameraTexture = null;
	
    private GameObject _cameraBgMesh = null;
	private Camera _cameraBackground = null;
	private GameObject _cameraBg = null;
	/// <summary>
	/// The Camera on this GameObject that only clears the screen; its background alpha follows
	/// CameraBackground.
	/// </summary>
	private Camera clearCamera = null;

	/// <summary>
	/// These planes are passed to the plugin in StartAR and to every ZalraVikCamera.
	/// </summary>
	private float FarPlane = 1000f;
	private float NearPlane = 10f;

	/// <summary>
	/// True for portrait orientations. It swaps screen width and height in newCameraMesh, rotates
	/// the background projection by 90 degrees, and decides which flip axis mirroring toggles.
	/// </summary>
	bool ContentRotate90 = false;
	/// <summary>
	/// Static, so every engine instance and any other class reading them share one flip state.
	/// </summary>
	public static bool ContentFlipV = false;
	public static bool ContentFlipH = false;
    public static ZalraVikTargetManager _zalravikTargetManager;

	/// <summary>
	/// Makes openAndroidCamera and closeAndroidCamera do nothing when the camera is already in the
	/// requested state, so Awake and StartAR can both call open.
	/// </summary>
	private bool isAndroidCameraOpen = false;
	/// <summary>
	/// Backing value for CameraBackground, also used when a clear camera is first created.
	/// </summary>
	private bool currentCameraBg = false;
	private bool currentNFTMultiMode = false;
	/// <summary>
	/// Set in Awake when the key or secret is empty; the next StartAR reads it once, clears it,
	/// shows the error dialog and fails.
	/// </summary>
	private bool noAppkeyOrSecret = false;



    /// <summary>
    /// Compared with the plugin's version in Awake; a difference sets versionError, which OnGUI
    /// reports when ISDEBUG is true.
    /// </summary>
    private string version;
    private bool versionError = false;

	/// <summary>
	/// Twelve floats passed to zalravikInputSensorData on each iOS sensor tick.
	/// </summary>
	private float[] data = new float[12];

	// Auth 
    private int authNum = 0;
    private int AUTH_COUNT = 5;
    /// <summary>
    /// State for CalculateFPS: frames and elapsed time are accumulated until timeCounter reaches
    /// refreshTime, and lastFramerate keeps the last result for OnGUI.
    /// </summary>
    private int frameCounter = 0;
    private long timeCounter = 0;
    private long lastFramerate = 0;
    private long refreshTime = 1000;
    private long preTime;

    /// <summary>
    /// While true, OnGUI draws a centred window with showGUIErrorDialogContent until its OK button
    /// is pressed.
    /// </summary>
    private bool showGUIErrorDialog = false;
    private string showGUIErrorDialogContent = "";
    private Rect showGUIErrorDialogWinRect = new Rect(0, 0, 600, 120);

    /// <summary>
    /// Target IDs whose bundles have already been requested, so OnCloudSuccess starts LoadBundle
    /// only once per ID.
    /// </summary>
    private List<string> nftDataNames = new List<string>();
    private GameObject mGameObject;
    /// <summary>
    /// Every instantiated cloud prefab, destroyed in OnApplicationQuit.
    /// </summary>
    private List<GameObject> cloudGameObjects = new List<GameObject>();

    [HideInInspector]
    public bool recognition = false;

    // Awake is called when the script instance is being loaded
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake()
    {
        // On iOS the camera is requested and the main thread is then blocked for 2000 ms before
        // initialisation continues.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            NativePluginIM.zalravikRequestCamera();
            System.Threading.Thread.Sleep(2000);
        }

        // On Android the native camera is created and opened here, so StartAR's later open call
        // finds it already open and skips it.
        if (Application.platform == RuntimePlatform.Android)
        {
            NativeAndroidPlugin.CreateCamera();
            openAndroidCamera();
        }

        // Returning here skips plugin init, target preparation, the target manager lookup and the
        // certificate callback; StartAR later turns the flag into an error dialog.
        if (string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(Secret))
        {
            noAppkeyOrSecret = true;
            return;
        }

        if (ZalraVikPlugin.zalravikInit())
        {
            _version = ZalraVikPlugin.zalravikGetAlgorithmVersion();

            // If the comparison throws, the catch discards the exception and versionError stays
            // false.
            try
            {
                if (!version.Equals(_version))
                {
                    versionError = true;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            LogUtil.Log(TAG + " == ZalraVik version " + _version + " initialised.");
        }
        else
        {
            LogUtil.Log(TAG + " == ZalraVik initialising Error");
        }

        // Get the array of targets in this scene
        ZalraVikTarget[] sceneTargets = (ZalraVikTarget[])FindObjectsOfType(typeof(ZalraVikTarget));
        foreach (ZalraVikTarget imageTarget in sceneTargets)
        {
            imageTarget.RemoveBgImg();
            LogUtil.Log(TAG + " Awake: Load target");
        }

        _zalravikTargetManager = GetZalraVikTargetManager();

        // Replaces the process-wide validation callback for ServicePointManager requests,
        // accepting a server certificate only when there are no SSL policy errors.
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ZalraVikTargetManager GetZalraVikTargetManager()
    {
        if(_zalravikTargetManager == null)
            _zalravikTargetManager = gameObject.GetComponentInParent<ZalraVikTargetManager>();
		return _zalravikTargetManager;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnEnable()
    {
        RuntimePlatform platform = Application.platform;

        if (platform == RuntimePlatform.Android)
            return;
        if (platform == RuntimePlatform.IPhonePlayer)
            return;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SensorDataForiOS()
    {
        NativePluginIM.zalravikInputSensorData(data);
    }

    // Start is called just before any of the Update methods is called the first time.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        // Baseline timestamp for the first CalculateFPS interval.
        preTime = ZalraVikUtils.GetTimeStamp();

        if (FarRecognitionMode) 
        {
            ZalraVikPlugin.zalravikSetFarRecogMode(true);
        }

        RuntimePlatform platform  = Application.platform;

        // Tilt, horizontal-target and sensor-fusion modes are applied only on Android and iOS, and
        // sensor fusion is skipped in multi-target mode.
        if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
        {
            if(TiltRecognitionMode)
            {
                ZalraVikPlugin.zalravikSetSideViewRecogMode(true);
            }

            if (TargetHorizontal) 
            {
                ZalraVikPlugin.zalravikSetTargetHorizontal(true);
            }

            if (SensorFusionMode && !MultiMode) 
            {
                ZalraVikPlugin.zalravikSetSensorFusionMode(true);
            }
        }

        if (TiltRecognitionMode && platform == RuntimePlatform.IPhonePlayer)
        {
            InvokeRepeating("SensorDataForiOS", 0f, 0.02f);
        }

        cloudReco = new CloudReco(this);

        // Scene targets are loaded as local targets before the camera starts.
        loadTarget(false);

        // When StartAR fails while playing, everything below is skipped, including recognition,
        // Oauth setup, config and auth; an empty key or secret always takes this path, so the Trim
        // calls below never see them.
        if (Application.isPlaying && !StartAR())
        {
            return;
        }

        // Recognition is on once AR has started; stop/pause/resumeRecognition switch it later.
        startRecognition();

        Oauth.setAppKey(AppKey.Trim());
        Oauth.setAppSecret(Secret.Trim());

        // loadConfig runs after the Oauth keys are set and before startAuth, so an oauthUrl from
        // the config is already on Oauth when the first request is made.
        loadConfig();

        authNum = 0;

        // Authentication starts only if the network looks reachable at startup; this method makes
        // no later attempt when it is not.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            startAuth();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void loadTarget(bool isCloud)
    {
        // Get the array of targets in this scene
        ZalraVikTarget[] sceneTargets = (ZalraVikTarget[])FindObjectsOfType(typeof(ZalraVikTarget));
        // Load runs on every target found, including ones already loaded; LoadBundle relies on
        // this to pick up targets added by a cloud prefab.
        foreach (ZalraVikTarget imageTarget in sceneTargets)
        {
            imageTarget.Load(isCloud);
        }
    }
				  
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void loadConfig()
    {
        // Reads Resources/zalravikConfig as JSON; if the asset is absent, ISDEBUG and the Oauth
        // URL keep their current values.
        TextAsset textAsset = Resources.Load("zalravikConfig", typeof(TextAsset)) as TextAsset;
        bool exist = textAsset != null;

        if (!exist)
            return;

        string str = textAsset.text.ToString();
        JSONNode jsonConfig = JSONNode.Parse(str);

        ISDEBUG = jsonConfig["isDebug"].AsBool;

        string oauthUrl;
        oauthUrl = jsonConfig["oauthUrl"].ToString();
        // Oauth.oauthUrl is replaced only when the node's string form is non-empty.
        bool isAble = !string.IsNullOrEmpty(oauthUrl);

        if (isAble) {
            Oauth.oauthUrl = oauthUrl;
        }

        LogUtil.Log(str);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void startAuth()
    {
        // OnSuccess and OnFailed are the callbacks; OnFailed calls back into this method to retry.
        ZalraVikUtils.authRequest(OnSuccess, OnFailed);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnApplicationPause(bool paused)
    {
        LogUtil.Log(TAG + " == --OnApplicationPause:  " + paused);

        // Pausing uses pauseAR, which keeps the background objects, and resuming calls StartAR
        // only if a session was running when the pause happened.
        if (paused)
        {
            if (_running)
            {
                pauseAR();
                _runOnUnpause = true;
            }
        }
        else
        {
            if (_runOnUnpause)
            {
                StartAR();
                _runOnUnpause = false;
            }
        }
    }

    // Update is called every frame, if the MonoBehaviour is enabled.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        // The Ripple operation queue is pumped every frame before the AR update.
        Ripple.Operation.Single<Ripple.Operation.Queue>.instance().Update();

        if (UnityEngine.Application.isPlaying)
        {
            UpdateAR();

            if (ISDEBUG)
            {
                CalculateFPS();
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnApplicationQuit()
    {
        // Cloud prefabs are destroyed before AR stops.
        foreach (var nftobj in cloudGameObjects)
        {
            Destroy(nftobj);
        }
        StopAR();

        LogUtil.Log(TAG + " == --OnApplicationQuit()");
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDisable()
    {
        LogUtil.Log(TAG + " == ---OnDisable()");

        RuntimePlatform platform = Application.platform;
        // On desktop platforms the plugin log callback is unregistered by passing null; mobile
        // platforms leave it registered.
        if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
        {
            return;
        }
        ZalraVikPlugin.zalravikRegisterLogCallback(null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDestroy()
    {
        LogUtil.Log(TAG + " == ---OnDestroy()");
        LogUtil.Log(TAG + " == Shutting down ZalraVik");
        // Closes the plugin on every destroy, whatever the state of _running; a failure is only
        // logged.
        if (!ZalraVikPlugin.zalravikClose())
        {
            LogUtil.Log(TAG + " == Error shutting down ZalraVik.");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StartAR()
    {
        string fourcc = "BGRA";
        bool ret = false;
        string cameraConfig = string.Empty;

        // The missing-key check comes before the running check, so the dialog appears once and
        // later calls go on to the other checks.
        if (noAppkeyOrSecret)
        {
            noAppkeyOrSecret = false;
            showGUIErrorDialogContent = "AppKey and Secret cant be empty !";
            showGUIErrorDialog = true;
            return ret;
        }

        if (_running)
        {
            return ret;
        }

        LogUtil.Log(TAG + " ==  StartAR()");
        _sceneConfigForCamera = _sceneConfigForCameraWaitingMessageLogged = false;

        // The clear camera is created or reused before the platform config is chosen.
        CreateClearCamera();

        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:  
            case RuntimePlatform.OSXPlayer:	
                cameraConfig = cameraConfigMacOSX;
                break;
          case RuntimePlatform.WindowsEditor:
		  case RuntimePlatform.WindowsPlayer:				  	  				  
			  cameraConfig = cameraConfigWindows;
              break;

            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
                cameraConfig = cameraConfigWindowsStore;
                break;

            case RuntimePlatform.Android:
                // Android gets the app's temporary cache path as -cachedir and, unless non-RGB
                // cameras are allowed, the BGRA format option.
                cameraConfig = cameraConfigAndroid + " -cachedir=\"" + Application.temporaryCachePath + "\"" + (!AllowNonRGBCamera ? " -format="+ fourcc : "" );
                break;
            case RuntimePlatform.IPhonePlayer:
                // The iOS preset string has to be rebuilt before it is read on the next line.
                setiOSCameraOption();
                cameraConfig = cameraConfigiOS + (!AllowNonRGBCamera ? " -format="+ fourcc : "" );
                break;
          default:
			  cameraConfig = "";
				break;
		}	

        // The calibration bytes come from Resources/cameradata/<cameraParam>; with no such asset
        // the start fails without an error dialog.
        TextAsset textAsset = Resources.Load("cameradata/" + cameraParam, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
            return ret;

        byte[] data = textAsset.bytes;

        if (Application.platform == RuntimePlatform.Android) {

            // Reopens the Android camera that StopAR or pauseAR closed; if it is already open, the
            // call does nothing.
            openAndroidCamera();
        }

        // Near and far planes go to the plugin along with the config and calibration bytes.
        _running = ZalraVikPlugin.zalravikStartBackgroundCamera(cameraConfig, data, data.Length, NearPlane, FarPlane);

        if (!_running)
        {
            // The cast relies on ZalraVik_ERROR values matching the integers the plugin returns.
            ZalraVik_ERROR err = (ZalraVik_ERROR)ZalraVikPlugin.zalravikGetErrorType();
            // Only DEVICE_UNAVAILABLE gets the camera-in-use message; every other error code gets
            // the check-camera-connected text.
            bool isUnavailable = err == ZalraVik_ERROR.ZalraVik_ERROR_DEVICE_UNAVAILABLE;

            if (isUnavailable) {
                showGUIErrorDialogContent = "The camera may be in use by another app";
            } else {
                showGUIErrorDialogContent = "Please check that you have a camera connected";
            }

            if (noAppkeyOrSecret) {
                noAppkeyOrSecret = false;
                showGUIErrorDialogContent = "AppKey and Secret cant be empty !";
            }

            showGUIErrorDialog = true;
            return ret;
        }

        LogUtil.Log(TAG + " == Setting ZalraVik tracking");

        // _running is true at this point, so this setter also pushes the mode to the plugin.
        NFTMultiMode = MultiMode;

        if (MultiMode)
        {
            ZalraVikPlugin.zalravikSetMaxTargetNum(maxImageNum, 0);
        }

        ret = true;
		return ret;
    }
    							    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void configDirection()
    { 
        RuntimePlatform platform = Application.platform;

		// Mobile platforms take flips from the screen orientation; elsewhere both flips are
		// cleared before mirroring is applied.
		if ((platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android))
		{
			SetContentForScreenOrientation(CameraDirection == DeviceDirection.CAMERA_FRONT);
		} 
		else
		{
			ContentFlipV = false;
			ContentFlipH = false;
		}

		if (MirrorBackground) 
		{
			// When the content is rotated 90 degrees, the screen's horizontal axis runs along the
			// texture's vertical axis, so mirroring toggles V instead of H.
			if (ContentRotate90)
			{
				ContentFlipV = !ContentFlipV;
			}
			else
			{
				ContentFlipH = !ContentFlipH;
			}
		}
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StopAR()
    {
		// Returns false without touching the camera when AR is not running.
		if (!_running)
		{	        
			return false;
		}

        LogUtil.Log(TAG + " ==   StopAR()");

        // The Android camera is released before the plugin stop.
        if (Application.platform == RuntimePlatform.Android)
        {
            closeAndroidCamera();
        }

        if (!ZalraVikPlugin.zalravikStop())
        {
            LogUtil.Log(TAG + " == StopAR() Error");
        }

        // Unlike pauseAR, a stop also tears down the background objects and drops the clear camera
        // reference; _running is cleared even if zalravikStop reported an error.
        DestroyCameraBackground();
        DestroyClearCamera();    

        _running = false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool pauseAR()
    {
		// Stops the camera like StopAR but keeps the background mesh, textures and cameras, so a
		// resume through StartAR reuses them.
		if (!_running)
        {
            return false;
        }

        LogUtil.Log(TAG + " ==   pauseAR()");

        if (Application.platform == RuntimePlatform.Android)
        {
            closeAndroidCamera();
        }

        if (!ZalraVikPlugin.zalravikStop())
        {
            LogUtil.Log(TAG + " == pauseAR() Error");
        }

        _running = false;

       return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetContentForScreenOrientation(bool cameraIsFrontFacing)
    {
        int cameraIndex = 0;

        ScreenOrientation screenOrientation = Screen.orientation;

        if (screenOrientation == ScreenOrientation.Portrait)
        {
            ContentRotate90 = true;
            ContentFlipV = false;
            ContentFlipH = cameraIsFrontFacing;
            cameraIndex = 0;
        }
        else if (screenOrientation == ScreenOrientation.LandscapeLeft)
        {
            ContentRotate90 = false;
            ContentFlipV = false;
            ContentFlipH = cameraIsFrontFacing;
            cameraIndex = 1;
        }
        else if (screenOrientation == ScreenOrientation.PortraitUpsideDown)
        {
            ContentRotate90 = true;
            ContentFlipV = true;
            ContentFlipH = !cameraIsFrontFacing;
            cameraIndex = 3;
        }
        else if (screenOrientation == ScreenOrientation.LandscapeRight)
        {
            ContentRotate90 = false;
            ContentFlipV = true;
            ContentFlipH = !cameraIsFrontFacing;
            cameraIndex = 2;
        }

        // On iOS the front camera inverts both flips; for example, portrait with the front camera
        // gives H = true, then after this step H = false and V = true.
        if (Application.platform == RuntimePlatform.IPhonePlayer && CameraDirection == DeviceDirection.CAMERA_FRONT)
        {
            ContentFlipH = !ContentFlipH;
            ContentFlipV = !ContentFlipV;
        }

        // With tilt mode on Android, the orientation's camera index is passed to the native
        // cardboard start.
        if (TiltRecognitionMode && Application.platform == RuntimePlatform.Android)
        {
            NativeAndroidPlugin.CreateCarboard();
            NativeAndroidPlugin.StartCarboard(cameraIndex);
        }
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetCameraAlpha(float a)
	{
		// Does nothing until a background material exists; it only changes the alpha of a white
		// tint.
		if (_cameraMaterial != null)
		{
			_cameraMaterial.color = new Color(1f, 1f, 1f, a);
		}
	}

    private bool DebugCamera
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get { return ZalraVikPlugin.zalravikGetFrameDebugMode(); }
        [MethodImpl(MethodImplOptions.NoInlining)] set { ZalraVikPlugin.zalravikSetFrameDebugMode(value); }
    }

    private string Version
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get { return (_version); }
    }

    private bool NFTMultiMode
    {
        // While running the getter reads the plugin value and caches it, and while stopped it
        // returns the cache; the setter always caches and reaches the plugin only while running.
        [MethodImpl(MethodImplOptions.NoInlining)] get { if (_running) { currentNFTMultiMode = ZalraVikPlugin.zalravikGetNFTMultiMode(); }  return (currentNFTMultiMode); }
        [MethodImpl(MethodImplOptions.NoInlining)] set { currentNFTMultiMode = value; if (_running) { ZalraVikPlugin.zalravikSetNFTMultiMode(currentNFTMultiMode); } }
    }

    private bool CameraBackground
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get { return (currentCameraBg); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            currentCameraBg = value;
            if (clearCamera != null)
            {
                // The clear camera's background is opaque black when the camera image is shown and
                // fully transparent otherwise; the background camera is enabled to match.
                clearCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, (currentCameraBg ? 1.0f : 0.0f));
            }
            if (_cameraBackground != null)
            {
                _cameraBackground.enabled = currentCameraBg;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTexture()
    {
        // Copies a frame only when AR is running, a texture exists and the plugin reports a new
        // frame; Apply(false) uploads it without generating mipmaps.
        if (!_running)
        {
            return;
        }

        if (_cameraTexture == null)
        {
            return;
        }

        if (_cameraColor32Array != null)
        {
            if (ZalraVikPlugin.zalravikUpdateFrame32(_cameraColor32Array))
            {
                _cameraTexture.SetPixels32(_cameraColor32Array);
                _cameraTexture.Apply(false);
            }
        }
        else if (_cameraColorArray != null)
        {
            if (ZalraVikPlugin.zalravikUpdateFrame(_cameraColorArray))
            {
                _cameraTexture.SetPixels(0, 0, _cameraWidth, _cameraHeight, _cameraColorArray);
                _cameraTexture.Apply(false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CreateClearCamera()
    {
		// An existing Camera component is reused as it is; only a newly added one gets the
		// clear-only setup below.
		if ((clearCamera = GetComponent<Camera>()) == null)
        {
                clearCamera = gameObject.AddComponent<Camera>();

			clearCamera.clearFlags = CameraClearFlags.Color;
			// A culling mask of 0 makes this camera draw no objects, and depth 0 puts it before
			// the background camera at depth 1.
			clearCamera.cullingMask = 0;
			clearCamera.depth = 0f;

			if (CameraBackground) {
				clearCamera.backgroundColor = new Color(0f, 0f, 0f, 1f);
			} else {
				clearCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
			}
        } 
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObject CreateCameraBackgroundMesh(int index, int w, int h, int layer, out Color[] vbca, out Color32[] vbc32a, out Texture2D vbt, out Material vbm)
    {
        GameObject source = new GameObject("camera source " + index.ToString());

        source.layer = layer;

        textureWidth = w;
        textureHeight = h;

		if (CameraBackground)
		{		

		    vbt = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);


			vbt.hideFlags = HideFlags.DontSave;
			vbt.wrapMode = TextureWrapMode.Clamp;
			vbt.filterMode = FilterMode.Point;
			vbt.anisoLevel = 0;

			Color32[] c32a = new Color32[textureWidth * textureHeight];

			Color32 color = new Color32(0, 0, 0, 255);

			// Every pixel starts opaque black, so the quad shows black until the first frame
			// arrives.
			for (int i = 0; i < c32a.Length; ++i)
			{				
				c32a[i] = color;
			}

			vbt.SetPixels32(c32a);
			vbt.Apply();

            Shader shader = Shader.Find("cameraBg");
            vbm = new Material(shader);
			vbm.hideFlags = HideFlags.DontSave;
			vbm.mainTexture = vbt;

			// The downscaled texture is created only while no background mesh is stored.
			if (_cameraBgMesh == null) {
					structureColor32ForCloud(w,h);
			}
			
			MeshFilter meshFilter = source.AddComponent<MeshFilter>();
				// The mesh gets ContentFlipH as is and ContentFlipV inverted as its vertical flip.
				meshFilter.mesh = newCameraMesh(ContentFlipH, !ContentFlipV, textureWidth, textureHeight);
			
			MeshRenderer meshRenderer = source.AddComponent<MeshRenderer>();
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;

			source.GetComponent<Renderer>().material = vbm;

                vbca = null;
                vbc32a = null;
        }
        else
        {
            vbt = null;
            vbm = null;

            if (_useColor32)
            {
                vbca = null;
                vbc32a = new Color32[w * h];
            }
            else
            {
                vbca = new Color[w * h];
                vbc32a = null;
            }
        }

        return (source);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObject CreateCameraBackground(string name, int layer, out Camera vbc)
    {
        GameObject obj = new GameObject(name);

        if (obj == null)
        {
            vbc = null;
            return (null);
        }

        if ((vbc = obj.AddComponent<Camera>()) == null)
        {
            vbc = null;
            return (null);
        }

        // Camera config
        vbc.clearFlags = CameraClearFlags.Depth;
        vbc.cullingMask = 1 << layer;
        vbc.depth = 1f;
        vbc.enabled = CameraBackground;
        if (vbc == null)
        {
            return (null);
        }

        //transform the camera;
        vbc.transform.rotation = new Quaternion(0, 0, 0, 1);
        vbc.transform.position = new Vector3(0, 0, 0);
        vbc.transform.localScale = new Vector3(1, 1, 1);
        //set Projection Matrix

        vbc.projectionMatrix = Matrix4x4.identity;
        vbc.orthographic = true;

        if (ContentRotate90)
            vbc.projectionMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(90f, Vector3.back), Vector3.one) * vbc.projectionMatrix;


        vbc.projectionMatrix = Matrix4x4.Ortho(-1f, 1f, -1f, 1f, 0f, 1f) * vbc.projectionMatrix;
        LogUtil.Log("=================setProjection project matrix" );

        return (obj);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DestroyCameraBackground()
    {
            // In the editor objects are destroyed immediately, and in a player their destruction
            // is deferred; each reference is nulled so later code sees the objects as gone.
            bool isEditor = Application.isEditor;

            _cameraBackground = null;

            if (_cameraBg != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(_cameraBg);
                }
                else
                {
                    Destroy(_cameraBg);
                }

                _cameraBg = null;
            }

            if (m_rightCameraBgObj != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(m_rightCameraBgObj);
                }
                else
                {
                    Destroy(m_rightCameraBgObj);
                }

                m_rightCameraBgObj = null;
            }

            if (_cameraMaterial != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(_cameraMaterial);
                }
                else
                {
                    Destroy(_cameraMaterial);
                }

                _cameraMaterial = null;
            }

            if (_cameraTexture != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(_cameraTexture);
                }
                else
                {
                    Destroy(_cameraTexture);
                }

                _cameraTexture = null;
            }

            if (_smallCameraTexture != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(_smallCameraTexture);
                }
                else
                {
                    Destroy(_smallCameraTexture);
                }

                _smallCameraTexture = null;
            }

            if (_cameraColorArray != null)
            {
                _cameraColorArray = null;
            }

            if (_cameraColor32Array != null)
            {
                _cameraColor32Array = null;
            }

            if (_cameraBgMesh != null)
            {
                if ( isEditor )
                {
                    DestroyImmediate(_cameraBgMesh);
                }
                else
                {
                    Destroy(_cameraBgMesh);
                }

                _cameraBgMesh = null;
            }

            // Runs after all references are dropped, so the released textures and material can be
            // unloaded.
            Resources.UnloadUnusedAssets();
       }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool DestroyClearCamera()
    {
		// Only the reference is dropped; the Camera component stays on the GameObject, and the
		// next CreateClearCamera finds it and skips its setup.
		if (clearCamera != null)
		{
			clearCamera = null;
		}

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Rect getViewport(int contentWidth, int contentHeight)
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        Rect viewPort = new Rect(0f, 0f, screenWidth, screenHeight);

        return (viewPort);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ConfigureForegroundCameras()
    {
        bool allowCameraBackground = false;
        // initCamera can set allowCameraBackground through the shared ref, so if any camera sets
        // it to true, the engine's own background is turned off; a failing camera is logged and
        // the loop continues.
        ZalraVikCamera[] cameras = FindObjectsOfType(typeof(ZalraVikCamera)) as ZalraVikCamera[];

        int n = 0;
        while (n < cameras.Length)
        {
            ZalraVikCamera cam = cameras[n];

            if (!cam.initCamera(NearPlane, FarPlane, _cameraProjectionMatrix, ref allowCameraBackground))
            {
                LogUtil.Log(TAG + " == ZalraVikCamera Error setting up ");
            }
            ++n;
        }
        CameraBackground = !allowCameraBackground;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool ConfigureViewports()
    {
        ZalraVikCamera[] cameras = FindObjectsOfType(typeof(ZalraVikCamera)) as ZalraVikCamera[];

        for (int n = 0; n < cameras.Length; ++n)
        {
            ZalraVikCamera cam = cameras[n];
            // The camera named "left camera" gets the left half and every other camera the right
            // half, at full height with spliteFullScreen and otherwise as the vertically centred
            // half (y 0.25, height 0.5).
            if (useSpliteScreen)
            {
                if ((cam.gameObject.name).Equals ("left camera")) {
                    if (spliteFullScreen) {
                        cam.gameObject.GetComponent<Camera> ().rect = new Rect (0.0f, 0.0f, 0.5f, 1.0f);
                    } else {
                        cam.gameObject.GetComponent<Camera> ().rect = new Rect (0.0f, 0.25f, 0.5f, 0.5f);
                    }
                } else {
                    if (spliteFullScreen) {
                        cam.gameObject.GetComponent<Camera> ().rect = new Rect (0.5f, 0f, 0.5f, 1.0f);
                    } else {
                        cam.gameObject.GetComponent<Camera> ().rect = new Rect (0.5f, 0.25f, 0.5f, 0.5f);
                    }
                }
            }
            else
            {
                cam.gameObject.GetComponent<Camera>().pixelRect = getViewport(_cameraWidth, _cameraHeight);
            }
        }

		// Background cameras get the same split rectangles; without split screen only the main
		// background camera is sized.
		if (useSpliteScreen) 
		{
			if (spliteFullScreen) {
				_cameraBackground.rect = new Rect (0.0f, 0.0f, 0.5f, 1.0f);
				m_rightCameraBackGround.rect = new Rect (0.5f, 0.0f, 0.5f, 1.0f);
			} else {
				_cameraBackground.rect = new Rect (0.0f, 0.25f, 0.5f, 0.5f);
				m_rightCameraBackGround.rect = new Rect (0.5f, 0.25f, 0.5f, 0.5f);
			}
		}
		else
		{
			_cameraBackground.pixelRect = getViewport(_cameraWidth, _cameraHeight);
		}

		return true;
    }
				
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Mesh newCameraMesh(bool flipX, bool flipY, float textureWidth, float textureHeight)
    {
        // Builds a full-viewport quad at ±1 whose UVs crop the camera texture to fill the screen
        // while keeping its aspect ratio, cutting equally from both sides of the axis that is too
        // long.
        Mesh mesh = new Mesh();

        mesh.Clear();

        float scale = 1.0f;
        const float zVal = 0.5f;

        Vector3[] vertices = new Vector3[]
		{
			new Vector3 (-scale, -scale, zVal),
			new Vector3 (scale, -scale, zVal),
			new Vector3 (scale, scale, zVal),
			new Vector3 (-scale, scale, zVal),
		};

        mesh.vertices = vertices;

        Vector3[] normals = new Vector3[]
		{
			new Vector3 (0, 0, 1),
			new Vector3 (0, 0, 1),
			new Vector3 (0, 0, 1),
			new Vector3 (0, 0, 1),
		};

        mesh.normals = normals;

        float uMax = 1.0f;
        float uMin = 0.0f;
        float vMax = 1.0f;
        float vMin = 0.0f;

        float newScreenWidth = Screen.width;
        float newScreenHeight = Screen.height;

        // Portrait content is laid out in rotated space, so the screen's width and height are
        // swapped before the aspects are compared.
        if (ContentRotate90)
        {
            newScreenWidth = Screen.height;
            newScreenHeight = Screen.width;
        }

        float screenAspect = newScreenWidth * 1.0f / newScreenHeight;
        float cameraAspect = textureWidth * 1.0f / textureHeight;
        float ratio = 1.0f;

        // Example: a 1920x1080 screen and a 640x480 texture give 1.78 > 1.33, scaledHeight =
        // 480*1920/640 = 1440, ratio = (1 - 1080/1440)/2 = 0.125, so V runs from 0.125 to 0.875.
        if (screenAspect > cameraAspect)
        {
            float scaledHeight = textureHeight * newScreenWidth * 1.0f / textureWidth;
            ratio = (1.0f - newScreenHeight * 1.0f / scaledHeight) / 2;
            vMax = 1.0f - ratio;
            vMin = ratio;
        }
        else if (screenAspect < cameraAspect)
        {
            float scaledWidth = textureWidth * newScreenHeight * 1.0f / textureHeight;
            ratio = (1.0f - newScreenWidth * 1.0f / scaledWidth) / 2;
            uMax = 1.0f - ratio;
            uMin = ratio;
        }

        // A flip swaps the min and max ends of an axis instead of changing the vertices.
        float uLeft = flipX ? uMax : uMin;
        float uRight = flipX ? uMin : uMax;
        float vTop = flipY ? vMax : vMin;
        float vBottom = flipY ? vMin : vMax;

        // Moves each end a quarter of the span toward the centre; with uLeft 0 and uRight 1, width
        // is -1 and the ends become 0.25 and 0.75, which works whatever the span's sign.
        if (useSpliteScreen && spliteFullScreen)
        {
            if (ContentRotate90)
            {
                float height = vTop - vBottom;
                vTop -= height / 4.0f;
                vBottom += height / 4.0f;
            }
            else
            {
                float width = uLeft - uRight;
                uLeft -= width / 4.0f;
                uRight += width / 4.0f;
            }
        }

        Vector2[] uvs = new Vector2[]
		{
			new Vector2 (uLeft, vTop),
			new Vector2 (uRight, vTop),
			new Vector2 (uRight, vBottom),
			new Vector2 (uLeft, vBottom),
		};

        mesh.uv = uvs;

        LogUtil.Log("v1: " + vTop + " v2: " + vBottom + " u1: " + uLeft + " u2: " + uRight);

        // Two triangles, (2,1,0) and (3,2,0), cover the quad using the four corners above.
        int[] tris = new int[]
		{
			2, 1, 0, 3, 2, 0
			};

        mesh.triangles = tris;

        mesh.Optimize();
        return (mesh);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FoundTarget()
    {
        isReco = true;
        LogUtil.Log(TAG + " == FoundTarget");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LostTarget()
    {
        isReco = false;
        LogUtil.Log(TAG + " == LostTarget");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void structureColor32ForCloud(int w,int h)
    {

        // For a 1280x720 frame the ratio is 2, which gives a 640x360 texture.
        int ratio = calculateBestRatio(w, h, 240);

        int baoguoCameraTextureWidth = w / ratio;
        int baoguoCameraTextureHeight = h / ratio;

	    _smallCameraTexture = new Texture2D(baoguoCameraTextureWidth, baoguoCameraTextureHeight, TextureFormat.ARGB32, false);

    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public int calculateBestRatio(int imgWidth, int imgHeight, int bestEdge)
    {
        int ret = 1;

        int toFind = imgWidth > imgHeight ? imgHeight : imgWidth;

        while (toFind >= bestEdge * 2)
        {
            toFind /= 2;
            ret *= 2;
        }
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void useZalraVikCloudReco(bool useCloud)
    {
        this.useCloudRecognition = useCloud;
    }

    /************ Debug - only *************/


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CalculateFPS()
    {
        long currentTime = ZalraVikUtils.GetTimeStamp();

        // Accumulates elapsed time and frames until timeCounter reaches refreshTime. The rate then
        // uses integer division, so 61 frames over 1016 gives 61 / (1016 / 1000) = 61 / 1 = 61.
        if (timeCounter < refreshTime)
        {
            timeCounter += currentTime - preTime;
            frameCounter++;

            preTime = currentTime;
        }
        else
        {
            lastFramerate = frameCounter / (timeCounter / 1000);
            frameCounter = 0;
            timeCounter = 0;

            preTime = ZalraVikUtils.GetTimeStamp();
        }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnGUI()
    {

        if (showGUIErrorDialog)
        {
            // The window is laid out once to get its size, moved to the centre of the screen using
            // that size, and drawn again at the centred position.
            showGUIErrorDialogWinRect = GUILayout.Window(0, showGUIErrorDialogWinRect, DrawErrorDialog, "Error");
            showGUIErrorDialogWinRect.x = (Screen.width - showGUIErrorDialogWinRect.width) * 0.5f;
            showGUIErrorDialogWinRect.y = (Screen.height - showGUIErrorDialogWinRect.height) * 0.5f;
            GUILayout.Window(0, showGUIErrorDialogWinRect, DrawErrorDialog, "Error");
        }

        if (!string.IsNullOrEmpty(comment) && _sceneConfigForCamera)
        {
            GUIStyle styleResult = new GUIStyle();
            styleResult.normal.textColor = new Color(1f, 1f, 1f, 0.5f);
            styleResult.fontSize = 50;

            int screenW = Screen.width;
            int screenH = Screen.height;

            // Text whose box would cross the right or bottom edge restarts at 0 on that axis and
            // drops from 50 to 20 points.
            bool needRollBackX = commentX + 300 > screenW;

            if (needRollBackX)
            {
                styleResult.fontSize = 20;
                commentX = 0;
            }

            bool needRollBackY = commentY + 60 > screenH;

            if (needRollBackY)
            {
                styleResult.fontSize = 20;
                commentY = 0;
            }

            GUI.Label(new Rect(commentX, commentY, 60, 300), comment, styleResult);
        }

        // Shown only when debug is on and the version check in Awake found a mismatch.
        if (ISDEBUG && versionError)
        {
            GUIStyle style = new GUIStyle();
            style.normal.textColor = new Color(1f, 1f, 1f, 0.5f);
            style.fontSize = 50;
            GUI.Label(new Rect(20, 20, 60, 300), "Algorithm Version error!", style);
        }

        if (ISDEBUG)
        {
            GUIStyle style = new GUIStyle();

            style.normal.textColor = new Color(1f, 1f, 1f, 0.5f);
            style.fontSize = 50;
            GUI.TextArea(new Rect(50, 50, 300, 100), "FPS: " + lastFramerate, style);
        }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DrawErrorDialog(int winID)
    {
        GUILayout.BeginVertical();
        GUILayout.Label(showGUIErrorDialogContent);
        GUILayout.FlexibleSpace();

        bool buttonPressed = GUILayout.Button("OK");

        // Clearing the flag makes the next OnGUI skip the window.
        if (buttonPressed)
        {
            showGUIErrorDialog = false;
        }

        GUILayout.EndVertical();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCloudSuccess(string targetID)
    {
        // The ID is recorded before loading starts, so a later success with the same ID does not
        // load it again, even if the first load found no file.
        bool nftExist = nftDataNames.Contains(targetID);
        if (!nftExist)
        {
            nftDataNames.Add(targetID);
            StartCoroutine(LoadBundle(targetID));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator LoadBundle(string targetID)
    {
        // Only a local file at <cloud resource path>/AssetBundles/<targetID>.unity3d is used; if
        // it is absent, the coroutine ends without loading anything.
        string basePath = System.IO.Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "AssetBundles");

        string uri = System.IO.Path.Combine(basePath, targetID + ".unity3d");

        LogUtil.Log("------------LoadFromCacheOrDownload------path--------" + uri);

        bool hasCashed = System.IO.File.Exists(uri);

        if (!hasCashed)
        {
            LogUtil.Log("------------LoadFromCacheOrDownload------no file--------" + uri);
            yield break;
        }

        AssetBundle bundle = AssetBundle.CreateFromFile(uri);

        LogUtil.Log("------------bundle.ToString--------" + bundle.GetAllAssetNames()[0]);

        // The prefab name is taken from the bundle's first asset name.
        string prefabName = ZalraVikFileUtil.getPrefabName(bundle.GetAllAssetNames()[0]);

        AssetBundleRequest request = bundle.LoadAssetAsync(prefabName, typeof(GameObject));

        // Waits until the asynchronous asset load is done before reading request.asset.
        yield return request;//need to wait until the file is loaded

        mGameObject = request.asset as GameObject;
        LogUtil.Log("------------------mGameObject--------" + mGameObject);

        // The loaded prefab is replaced by its instance, which is parented under this engine and
        // activated.
        mGameObject = (GameObject)Instantiate(mGameObject);
        mGameObject.transform.SetParent(this.transform);

        mGameObject.SetActive(true);

        if (!cloudGameObjects.Contains(mGameObject))
        {
            cloudGameObjects.Add(mGameObject);
        }

        // Unload(false) frees the bundle but keeps the assets already loaded from it, so the
        // instance stays intact.
        bundle.Unload(false);

        LogUtil.Log("-------------Hiartarget loadTarget--------LoadBundle---finish----");

        // All scene targets are reloaded with the cloud flag, and the parent target manager is
        // then asked to find targets again so it sees the new prefab's targets.
        loadTarget(true);

        ZalraVikTargetManager targetManager = gameObject.GetComponentInParent<ZalraVikTargetManager>();
        targetManager.FindTargets();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void openAndroidCamera()
    {
        // Opens native camera index 1 for the front direction and 0 otherwise, then starts the
        // preview using CameraMode as an integer.
        if (!isAndroidCameraOpen)
        {
            if (CameraDirection == DeviceDirection.CAMERA_FRONT)
            {
                NativeAndroidPlugin.openCamera(1);
            }else{
                NativeAndroidPlugin.openCamera(0);
            }
            
            NativeAndroidPlugin.startPreview((int)CameraMode);
            isAndroidCameraOpen = true;

        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void closeAndroidCamera()
    {
        // Preview is stopped before the camera is closed.
        if (isAndroidCameraOpen)
        {
            NativeAndroidPlugin.stopPreview();
            NativeAndroidPlugin.closeCamera();
            isAndroidCameraOpen = false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void setiOSCameraOption()
    {
        bool isOptimizeQuality = CameraMode == DeviceMode.MODE_OPTIMIZE_QUALITY;
        bool isOptimizeSpeed = CameraMode == DeviceMode.MODE_OPTIMIZE_SPEED;
        bool isFrontOptimizeSpeed = CameraDirection == DeviceDirection.CAMERA_FRONT;

        // 480p is the default; quality mode chooses "high" and speed mode "medium", and a
        // front-facing direction appends the position option.
        cameraConfigiOS = "-preset=480p";

        if(isOptimizeQuality){
            cameraConfigiOS = "-preset=high";
		}else if(isOptimizeSpeed){
			cameraConfigiOS = "-preset=medium";
		}

        if(isFrontOptimizeSpeed){
			cameraConfigiOS += "  -position=front";
		}
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMultiMode( bool isMulti ){
        // MultiMode is saved for the next StartAR, and NFTMultiMode reaches the plugin immediately
        // only while AR is running.
        MultiMode = isMulti;
        NFTMultiMode = isMulti;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setBackgroundMirror(bool needMirror)
    {
        // Returns when the requested mirror state is already set; otherwise it flips the axis that
        // mirroring controls and restarts AR.
        if (needMirror)
        {
            if (MirrorBackground) return;
        }
        else {
            if (!MirrorBackground) return;
        }

        MirrorBackground = needMirror;

        StopAR();

        if (ContentRotate90)
        {
            ContentFlipV = !ContentFlipV;
        }
        else
        {
            ContentFlipH = !ContentFlipH;
        }

        // StartAR is called whether or not AR was running before this method.
        StartAR();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void resetCameraDirection(DeviceDirection direction)
    {
        // Acts only on a running session on Android or iOS, and only when the requested direction
        // differs after DEFAULT is treated as BACK.
        if (!_running)
            return;

        if (UnityEngine.Application.platform != RuntimePlatform.Android && UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer)
            return;

		if (direction == DeviceDirection.CAMERA_DEFAULT)
		{
			direction =  DeviceDirection.CAMERA_BACK ;
		}

		if ( direction == CameraDirection ){
			return;
		}

        StopAR();

		CameraDirection = direction;

		// On iOS both flips are inverted and then H is inverted again, so only V changes; on
		// Android only H changes.
		if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
		{
			ContentFlipV = !ContentFlipV;
			ContentFlipH = !ContentFlipH;
		}

		ContentFlipH = !ContentFlipH;

        StartAR();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void startRecognition()
    {
        recognition = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void stopRecognition()
    {
        recognition = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void pauseRecognition()
    {
        recognition = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void resumeRecognition()
    {
        recognition = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSuccess()
    {
        string logPath = Application.temporaryCachePath;
        string logName = "crashlog.txt";

        // After a successful auth, any crashlog.txt in the temporary cache is uploaded with the
        // trimmed key and secret.
        bool hasCrashLog = System.IO.File.Exists(System.IO.Path.Combine(logPath, logName)) ;

        if (hasCrashLog)
        {
            ZalraVikUtils.uploadCrashLog(System.IO.Path.Combine(logPath, logName), AppKey.Trim(), Secret.Trim());
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFailed(string result)
    {
        authNum++;

        // Retries until five attempts have failed; only then is the failure text stored for OnGUI.
        if(authNum < AUTH_COUNT)
        {
            startAuth();
        }
        else
        {
            comment = result;

            int width = Screen.width;
            int height = Screen.height;
            System.Random random = new System.Random();

            bool isMobile = UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == RuntimePlatform.Android;

            if (isMobile)
            {
                // Random.Next excludes its upper bound. In portrait content the ranges come from
                // screen width and height, and otherwise the dimensions are swapped; on desktop,
                // Abs keeps the upper bounds from going negative.
                if (ContentRotate90)
                {
                    commentX = random.Next(50, width - 500);
					commentY = random.Next(50, height - 200);
                }
                else
                {
                    commentX = random.Next(50, height - 500);
					commentY = random.Next(50, width - 200);
                }
            }
            else
            {
                commentX = random.Next(0, System.Math.Abs(width - 500));
				commentY = random.Next(0, System.Math.Abs(height - 70));
            }
        }

        LogUtil.Log(TAG + " == auth failed: " + comment);
    }
}
