/*
 * Routes each call to one of two native bindings: NativePluginIM when Application.platform reports
 * an iPhone player, and NativePluginAW on every other platform. The two small-frame readers are
 * the exception, as each is tied to one binding regardless of platform. Most methods pass their
 * arguments through and return the native result untouched. The rest adapt data at the boundary:
 * strings come back through fixed-capacity StringBuilder buffers with "unknown" as the failure
 * value, pixel arrays are pinned so native code can reach them by address, and a log delegate is
 * held by a GC handle. The static inited flag moves only on a successful zalravikInit or
 * zalravikClose.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// All state is static, so one log callback, its handle and the inited flag are shared across the
/// whole process; each wrapper is marked NoInlining, so the JIT keeps it as a separate call.
/// </summary>
public static class ZalraVikPlugin {
    /// <summary>
    /// LPStr makes the marshaler turn the native char pointer into a managed string each time
    /// native code invokes the callback, so the delegate signature fixes what native code must call
    /// with.
    /// </summary>
    public delegate void LogCallback([MarshalAs (UnmanagedType.LPStr)] string msg);

    /// <summary>
    /// Changed only by this class: set to true after a successful init and to false after a
    /// successful close. A failed close leaves it true, and zalravikStop never touches it.
    /// </summary>
    [NonSerialized]
    public static bool inited = false;

    /// <summary>
    /// Strong reference to the most recently registered delegate; it is set to null when null is
    /// registered.
    /// </summary>
    private static LogCallback logCallback;
    /// <summary>
    /// Normal, not pinned, handle on logCallback. A default GCHandle reports IsAllocated as false,
    /// so the checks below are valid even before the first registration.
    /// </summary>
    private static GCHandle logCallbackGCH;

    /// <summary>
    /// Returns the native init result and records it in inited only when it is true; a false result
    /// leaves inited at whatever value it had before.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikInit() {
        bool result;

        // IPhonePlayer is the Unity value for an iOS player; the Editor reports its own platform
        // value, so in the Editor this branch goes to NativePluginAW.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikInit();
        }
        else
        {
            result = NativePluginIM.zalravikInit();
        }

        if (result)
        {
            inited = true;
        }

        return result;
    }

    /// <summary>
    /// With a non-null delegate, stores it, swaps any earlier handle for a new one and then
    /// registers it natively. With null, the native registration call runs first and the managed
    /// references are dropped afterwards.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikRegisterLogCallback(LogCallback lcb) {
        if (lcb != null) {
            logCallback = lcb;
            // The handle keeps the delegate reachable while native code holds a pointer to it;
            // without it the collector could reclaim the delegate and a later native log call
            // would land on freed memory. A handle of an earlier callback is freed first.
            if (logCallbackGCH.IsAllocated) {
                logCallbackGCH.Free ();
            }
            logCallbackGCH = GCHandle.Alloc (logCallback);
        }

        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikRegisterLogCallback(logCallback);
        }
        else
        {
            NativePluginIM.zalravikRegisterLogCallback(logCallback);
        }

        // Freeing only after the native call keeps the delegate reachable until that call has
        // returned.
        if (lcb == null) {
            logCallback = null;
            if (logCallbackGCH.IsAllocated) {
                logCallbackGCH.Free ();
            }
        }
    }

    /// <summary>
    /// The buffer goes to native code together with its capacity, 128 here, as the limit to write
    /// within. On a true result the buffer text is returned; otherwise the literal "unknown" comes
    /// back, so callers can detect failure only by comparing against that string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string zalravikGetAlgorithmVersion() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(128);
        bool result;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikGetAlgorithmVersion(sb, sb.Capacity);
        }
        else
        {
            result = NativePluginIM.zalravikGetAlgorithmVersion(sb, sb.Capacity);
        }
        if (result)
        {
            return sb.ToString();
        }
        else
        {
            return "unknown";
        }
    }
    
    /// <summary>
    /// Returns the native error code as an int with no mapping applied; the meaning of each code
    /// lives on the native side.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetErrorType(){
        int errorType;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            errorType = NativePluginAW.zalravikGetErrorType();
        }
        else
        {
            errorType = NativePluginIM.zalravikGetErrorType();
        }

        return errorType;
    }

    /// <summary>
    /// Mirrors zalravikInit: inited is cleared only when the native close reports success, so after
    /// a failed close the flag still reads true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikClose() {
        bool result;
        
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikClose();
        }
        else
        {
            result = NativePluginIM.zalravikClose();
        }

        if (result)
        {
            inited = false;
        }
        
        return result;
    }

    /// <summary>
    /// Answers from native state rather than from inited, so the two are separate sources and are
    /// not synchronised here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikIsOpen() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikIsOpen();
        }
        else
        {
            return NativePluginIM.zalravikIsOpen();
        }
    }

    /// <summary>
    /// Forwards the native stop result; unlike zalravikClose, it leaves inited unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikStop() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikStop();
        }
        else
        {
            return NativePluginIM.zalravikStop();
        }
    }

    /// <summary>
    /// The native parameter order differs from the managed one: nearPlane and farPlane move to the
    /// front, and the last three native arguments are always 0. cparaBuffLen is forwarded as given
    /// rather than taken from cparaBuff.Length, so the caller keeps the two in step.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikStartBackgroundCamera(string vconf, byte[] cparaBuff, int cparaBuffLen, float nearPlane, float farPlane) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikStartBackgroundCamera(nearPlane, farPlane, vconf, cparaBuff, cparaBuffLen, 0, 0, 0);
        }
        else
        {
            return NativePluginIM.zalravikStartBackgroundCamera(nearPlane, farPlane, vconf, cparaBuff, cparaBuffLen, 0, 0, 0);
        }
    }

    /// <summary>
    /// The two leading native arguments are fixed at 0, and matrix is handed over exactly as the
    /// caller allocated it, with no length check here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetProjectMatrix(float[] matrix) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetProjectMatrix(0, 0, matrix);
        }
        else
        {
            return NativePluginIM.zalravikGetProjectMatrix(0, 0, matrix);
        }
    }

    /// <summary>
    /// width and height are the native call's out values, passed straight back to the caller along
    /// with its bool result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetCameraParams(out int width, out int height) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetCameraParams(out width, out height);
        }
        else
        {
            return NativePluginIM.zalravikGetCameraParams(out width, out height);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetFrame() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetFrame();
        }
        else
        {
            return NativePluginIM.zalravikGetFrame();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikProcessFrame() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikProcessFrame();
        }
        else
        {
            return NativePluginIM.zalravikProcessFrame();
        }
    }

    /// <summary>
    /// Pins colors so the garbage collector cannot move the array while native code works through
    /// its raw address, then unpins once the call returns. No length is passed, so sizing the array
    /// is left to the caller. The branch test is written as == here, but the mapping matches the
    /// other wrappers.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikUpdateFrame([In, Out] Color[] colors) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // AddrOfPinnedObject needs a pinned handle. Unity's Color is four floats, so each
            // element takes 16 bytes; a 640 by 480 array is 307,200 elements, or 4,915,200 bytes.
            GCHandle gch = GCHandle.Alloc(colors, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            bool b = NativePluginIM.zalravikUpdateFrame(ptr);
            // Released straight after the call, since a handle left pinned would fix the array in
            // place until freed.
            gch.Free();
            return b;
        }
        else
        {
            GCHandle gch = GCHandle.Alloc(colors, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            bool b = NativePluginAW.zalravikUpdateFrame(ptr);
            gch.Free();
            return b;
        }
    }

    /// <summary>
    /// Uses the same pinning pattern as zalravikUpdateFrame, but Color32 is four bytes per element.
    /// A 640 by 480 array is therefore 1,228,800 bytes, a quarter of the Color case.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikUpdateFrame32([In, Out] Color32[] colors32) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            GCHandle gch = GCHandle.Alloc(colors32, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            bool b = NativePluginIM.zalravikUpdateFrame32(ptr);
            gch.Free();
            return b;
        }
        else
        {
            GCHandle gch = GCHandle.Alloc(colors32, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            bool b = NativePluginAW.zalravikUpdateFrame32(ptr);
            gch.Free();
            return b;
        }
    }

    /// <summary>
    /// Has no platform test and always calls NativePluginAW, whereas zalravikUpdateSmallFrame32_iOS
    /// is always bound to NativePluginIM. The native int result is returned as it is.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikUpdateSmallFrame32(int max_short_edge, [In, Out] Color32[] smallBuffer) {
        // The pin lasts only for the duration of the native call, as in the other frame readers.
        GCHandle gch = GCHandle.Alloc(smallBuffer, GCHandleType.Pinned);
        IntPtr ptr = gch.AddrOfPinnedObject();
        int w = NativePluginAW.zalravikUpdateSmallFrame32(max_short_edge, ptr);
        gch.Free();
        return w;
    }

    /// <summary>
    /// Passes the byte array to the interop marshaler instead of pinning it by hand. It calls
    /// NativePluginIM on every platform and returns bufferSize exactly as the native side sets it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikUpdateSmallFrame32_iOS(int max_short_edge, [In, Out] byte[] smallBuffer, out int bufferSize) {
        return NativePluginIM.zalravikUpdateSmallFrame32_iOS(max_short_edge, smallBuffer, out bufferSize);
    }

    /// <summary>
    /// textureID is forwarded unchanged; this wrapper does no graphics work of its own.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikUpdateFrameGL(int textureID) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikUpdateFrameGL(textureID);
        }
        else
        {
            return NativePluginIM.zalravikUpdateFrameGL(textureID);
        }
    }

    /// <summary>
    /// Hands the texture id to native code and returns nothing, so there is no managed-side
    /// confirmation that it was accepted.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetUnityRenderTextureID(int textureID) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetUnityRenderTextureID(textureID);
        }
        else
        {
            NativePluginIM.zalravikSetUnityRenderTextureID(textureID);
        }
    }

    /// <summary>
    /// matrix is passed through as the caller allocated it, and the four out values come directly
    /// from the native call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetTargetPatternInfo(int targetID, int patternID,
                                         float[] matrix,
                                         out float width, out float height,
                                         out int imageSizeX, out int imageSizeY) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetTargetPatternInfo(targetID, matrix, out width, out height,
                                                        out imageSizeX, out imageSizeY);
        }
        else
        {
            return NativePluginIM.zalravikGetTargetPatternInfo(targetID, matrix, out width, out height,
                                                        out imageSizeX, out imageSizeY);
        }
    }

    /// <summary>
    /// option is a bare int that is forwarded without any range check; the same holds for the float
    /// and bool setters that follow.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetTargetOptionBool(int targetID, int option) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetTargetOptionBool(targetID, option);
        }
        else
        {
            return NativePluginIM.zalravikGetTargetOptionBool(targetID, option);
        }
    }
    
    /// <summary>
    /// There is no managed getter for float options in this class, only this setter.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetTargetOptionFloat(int targetID, int option, float value) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetTargetOptionFloat(targetID, option, value);
        }
        else
        {
            NativePluginIM.zalravikSetTargetOptionFloat(targetID, option, value);
        }
    }
    
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetTargetOptionBool(int targetID, int option, bool value) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetTargetOptionBool(targetID, option, value);
        }
        else
        {
            NativePluginIM.zalravikSetTargetOptionBool(targetID, option, value);
        }
    }

    /// <summary>
    /// The debug mode getter and setter pair reads and writes native state directly, with no
    /// managed copy that could go stale.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetFrameDebugMode() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetFrameDebugMode();
        }
        else
        {
            return NativePluginIM.zalravikGetFrameDebugMode();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetFrameDebugMode(bool debug) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetFrameDebugMode(debug);
        }
        else
        {
            NativePluginIM.zalravikSetFrameDebugMode(debug);
        }
    }

    /// <summary>
    /// threshold is forwarded without bounds checking; zalravikGetFrameThreshold reads back
    /// whatever the native side holds.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetFrameThreshold(int threshold) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetFrameThreshold(threshold);
        }
        else
        {
            NativePluginIM.zalravikSetFrameThreshold(threshold);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetFrameThreshold() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetFrameThreshold();
        }
        else
        {
            return NativePluginIM.zalravikGetFrameThreshold();
        }
    }

    /// <summary>
    /// Threshold, labeling, matrix code and image processing modes are all plain ints set and read
    /// through matching native pairs, and no mode values are checked on this side.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetFrameThresholdMode(int mode) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetFrameThresholdMode(mode);
        }
        else
        {
            NativePluginIM.zalravikSetFrameThresholdMode(mode);
        }
    }
    
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetFrameThresholdMode() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetFrameThresholdMode();
        }
        else
        {
            return NativePluginIM.zalravikGetFrameThresholdMode();
        }
    }

    /// <summary>
    /// Returns the native labeling mode unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetLabelingMode() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetLabelingMode();
        }
        else
        {
            return NativePluginIM.zalravikGetLabelingMode();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetLabelingMode(int mode) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetLabelingMode(mode);
        }
        else
        {
            NativePluginIM.zalravikSetLabelingMode(mode);
        }
    }

    /// <summary>
    /// Sets the matrix code type by forwarding the int as is, in the same way as the other mode
    /// setters.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetMatrixCodeType(int type) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetMatrixCodeType(type);
        }
        else
        {
            NativePluginIM.zalravikSetMatrixCodeType(type);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetMatrixCodeType() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetMatrixCodeType();
        }
        else
        {
            return NativePluginIM.zalravikGetMatrixCodeType();
        }
    }

    /// <summary>
    /// Sets the image processing mode by forwarding the int unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetImageProcMode(int mode) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetImageProcMode(mode);
        }
        else
        {
            NativePluginIM.zalravikSetImageProcMode(mode);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetImageProcMode() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetImageProcMode();
        }
        else
        {
            return NativePluginIM.zalravikGetImageProcMode();
        }
    }

    /// <summary>
    /// The multi mode setter returns nothing; the current state is read back with
    /// zalravikGetNFTMultiMode.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void zalravikSetNFTMultiMode(bool on) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            NativePluginAW.zalravikSetNFTMultiMode(on);
        }
        else
        {
            NativePluginIM.zalravikSetNFTMultiMode(on);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetNFTMultiMode() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetNFTMultiMode();
        }
        else
        {
            return NativePluginIM.zalravikGetNFTMultiMode();
        }
    }

    /// <summary>
    /// cfg is marshaled as a string, and the native int result is returned without interpretation.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikAddTarget(string cfg) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikAddTarget(cfg);
        }
        else
        {
            return NativePluginIM.zalravikAddTarget(cfg);
        }
    }
    
    /// <summary>
    /// Returns the native bool for the removal; nothing is tracked on the managed side.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikRemoveTarget(int targetID) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikRemoveTarget(targetID);
        }
        else
        {
            return NativePluginIM.zalravikRemoveTarget(targetID);
        }
    }
    
    /// <summary>
    /// matrix is supplied by the caller and handed to native code as it is, with no length checked
    /// here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikGetTargetTransformation(int targetID, float[] matrix) {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return NativePluginAW.zalravikGetTargetTransformation(targetID, matrix);
        }
        else
        {
            return NativePluginIM.zalravikGetTargetTransformation(targetID, matrix);
        }
    }

    /// <summary>
    /// Eight strings go to native code along with a 512-capacity buffer. A return of 0 counts as
    /// success and yields the buffer text, and any other code yields "unknown". Success here means
    /// int 0, not bool true as in zalravikGetAlgorithmVersion.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string zalravikAuthEncryption(string str1, string str2, string str3,
                                         string str4, string str5, string str6,
                                         string str7, string str8)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(512);
        int ret;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            ret = NativePluginAW.zalravikAuthEncryption(str1, str2, str3, str4, str5,
                    str6, str7, str8, sb, sb.Capacity);
        }
        else
        {
            ret = NativePluginIM.zalravikAuthEncryption(str1, str2, str3, str4, str5,
                    str6, str7, str8, sb, sb.Capacity);
        }

        // Example: a native return of 0 with the buffer filled returns that text, while a return
        // of 1 or -1 returns "unknown".
        if (ret == 0)
        {
            string key = sb.ToString();
            return key;
        }
        else
        {
            return "unknown";
        }
    }

    /// <summary>
    /// Uses the same scheme as zalravikAuthEncryption with a 1024-capacity buffer; the int i sits
    /// between the ninth string and the last and is forwarded unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string zalravikRequestEncryption(string str1, string str2, string str3,
                                            string str4, string str5, string str6,
                                            string str7, string str8, string str9,
                                            int i, string str11)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
        int ret;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            ret = NativePluginAW.zalravikRequestEncryption(str1, str2, str3, str4, str5, str6,
                    str7, str8, str9, i, str11, sb, sb.Capacity);
        }
        else
        {
            ret = NativePluginIM.zalravikRequestEncryption(str1, str2, str3, str4, str5, str6,
                    str7, str8, str9, i, str11, sb, sb.Capacity);
        }

        // As above, only an int result of 0 turns the buffer into the returned string.
        if (ret == 0)
        {
            string key = sb.ToString();
            return key;
        }
        else
        {
            return "unknown";
        }
    }

    /// <summary>
    /// Returns the native int unchanged; no meaning is given to its codes here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikResetMotionDetector() {
        int ret;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            ret = NativePluginAW.zalravikResetMotionDetector();
        }
        else
        {
            ret = NativePluginIM.zalravikResetMotionDetector();
        }
        return ret;
    }

    /// <summary>
    /// Returns the native motion result as an int with no mapping applied.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikDetectMotion() {
        int ret;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            ret = NativePluginAW.zalravikDetectMotion();
        }
        else
        {
            ret = NativePluginIM.zalravikDetectMotion();
        }
        return ret;
    }

    /// <summary>
    /// keyNum is the native call's out value, while the separate int return is also passed back
    /// unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikGetFeaturesNumOfImage(out int keyNum) {
        int ret;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            ret = NativePluginAW.zalravikGetFeaturesNumOfImage(out keyNum);
        }
        else
        {
            ret = NativePluginIM.zalravikGetFeaturesNumOfImage(out keyNum);
        }
        return ret;
    }

    /// <summary>
    /// The platform test is written the other way round from most methods, but the mapping is the
    /// same: IPhonePlayer goes to NativePluginIM and anything else to NativePluginAW.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static int zalravikSetMaxTargetNum(int num, int type) {
        int result;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            result = NativePluginIM.zalravikSetMaxTargetNum(num, type);
        } else {
            result = NativePluginAW.zalravikSetMaxTargetNum(num, type);
        }
        return result;
    }

    /// <summary>
    /// This setter and the three after it return the native bool, unlike the void setters above, so
    /// the caller receives the native outcome of each change.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikSetFarRecogMode(bool on) {
        bool result;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikSetFarRecogMode(on);
        }
        else
        {
            result = NativePluginIM.zalravikSetFarRecogMode(on);
        }
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikSetSideViewRecogMode(bool on) {
        bool result;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikSetSideViewRecogMode(on);
        }
        else
        {
            result = NativePluginIM.zalravikSetSideViewRecogMode(on);
        }
        return result;
    }
    
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikSetTargetHorizontal(bool on) {
        bool result;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikSetTargetHorizontal(on);
        }
        else
        {
            result = NativePluginIM.zalravikSetTargetHorizontal(on);
        }
        return result;
    }
    
    /// <summary>
    /// The last of the bool-returning mode setters, following the same dispatch and passing on the
    /// result unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool zalravikSetSensorFusionMode(bool on) {
        bool result;
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            result = NativePluginAW.zalravikSetSensorFusionMode(on);
        }
        else
        {
            result = NativePluginIM.zalravikSetSensorFusionMode(on);
        }
        return result;
    }
}
