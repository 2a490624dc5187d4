/*
 * Declares the same native entry points for iOS, where the library is linked into the app binary
 * itself. "__Internal" tells the runtime to resolve each symbol in the running executable instead
 * of loading a separate library. Arguments and results are marshaled exactly as in NativePluginAW.
 * On top of the shared set, it adds a camera request, a sensor input that takes a float array, and
 * a small-frame update that fills a managed byte array.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The same tracking and camera library linked into the iOS app, so every member binds to
/// __Internal. Same signatures and marshaling as NativePluginAW, plus the iOS-only camera request,
/// sensor input and encoded small frame.
/// </summary>
public class NativePluginIM
{
    [DllImport("__Internal")]
    public extern static bool zalravikInit();
    /// <summary>
    /// On an ahead-of-time compiled runtime, the callback target must be a static method marked
    /// MonoPInvokeCallback. The delegate must also stay referenced while the library may still call
    /// it.
    /// </summary>
    [DllImport("__Internal")]
    public extern static void zalravikRegisterLogCallback(ZalraVikPlugin.LogCallback callback);
    [DllImport("__Internal")]
    public extern static bool zalravikGetAlgorithmVersion(StringBuilder buffer, int length);
    [DllImport("__Internal")]
    public extern static int zalravikGetErrorType();
    [DllImport("__Internal")]
    public extern static bool zalravikClose();
    [DllImport("__Internal")]
    public extern static bool zalravikIsOpen();
    [DllImport("__Internal")]
    public extern static bool zalravikStop();
    [DllImport("__Internal")]
    public extern static bool zalravikStartBackgroundCamera(float nearPlane, float farPlane, string vconf, byte[] cparaBuff, int cparaBuffLen, int option1, int option2, int option3);
    [DllImport("__Internal")]
    public extern static bool zalravikGetProjectMatrix(int option1, int option2, [Out] float[] matrix);
    [DllImport("__Internal")]
    public extern static bool zalravikGetCameraParams(out int width, out int height);
    [DllImport("__Internal")]
    public extern static bool zalravikGetFrame();
    [DllImport("__Internal")]
    public extern static bool zalravikProcessFrame();
    [DllImport("__Internal")]
    public extern static bool zalravikUpdateFrame(IntPtr colors);
    [DllImport("__Internal")]
    public extern static bool zalravikUpdateFrame32(IntPtr colors32);
    /// <summary>
    /// This differs from NativePluginAW's zalravikUpdateSmallFrame32. The caller passes a managed
    /// byte array rather than a raw pointer, and [In, Out] makes its contents go in and come back
    /// after the call. bufferSize is returned through an out parameter alongside the int result.
    /// </summary>
    [DllImport("__Internal")]
    public extern static int zalravikUpdateSmallFrame32_iOS(int max_short_edge, [In, Out] byte[] smallBuffer, out int bufferSize);
    [DllImport("__Internal")]
    public extern static bool zalravikUpdateFrameGL(int textureID);
    [DllImport("__Internal")]
    public extern static void zalravikSetUnityRenderTextureID(int textureID);
    /// <summary>
    /// Six outputs come from one call: matrix is filled in place like the other [Out] arrays, and
    /// width, height, imageSizeX and imageSizeY come back through out parameters.
    /// </summary>
    [DllImport("__Internal")]
    public extern static bool zalravikGetTargetPatternInfo(int targetID, [Out] float[] matrix, out float width, out float height, out int imageSizeX, out int imageSizeY);
    [DllImport("__Internal")]
    public extern static bool zalravikGetTargetOptionBool(int targetID, int option);
    [DllImport("__Internal")]
    public extern static void zalravikSetTargetOptionFloat(int targetID, int option, float value);
    [DllImport("__Internal")]
    public extern static void zalravikSetTargetOptionBool(int targetID, int option, bool value);
    [DllImport("__Internal")]
    public extern static bool zalravikGetFrameDebugMode();
    [DllImport("__Internal")]
    public extern static void zalravikSetFrameDebugMode(bool debug);
    [DllImport("__Internal")]
    public extern static void zalravikSetFrameThreshold(int threshold);
    [DllImport("__Internal")]
    public extern static int zalravikGetFrameThreshold();
    [DllImport("__Internal")]
    public extern static void zalravikSetFrameThresholdMode(int mode);
    [DllImport("__Internal")]
    public extern static int zalravikGetFrameThresholdMode();
    [DllImport("__Internal")]
    public extern static int zalravikGetLabelingMode();
    [DllImport("__Internal")]
    public extern static void zalravikSetLabelingMode(int mode);
    [DllImport("__Internal")]
    public extern static void zalravikSetMatrixCodeType(int type);
    [DllImport("__Internal")]
    public extern static int zalravikGetMatrixCodeType();
    [DllImport("__Internal")]
    public extern static void zalravikSetImageProcMode(int mode);
    [DllImport("__Internal")]
    public extern static int zalravikGetImageProcMode();
    [DllImport("__Internal")]
    public extern static void zalravikSetNFTMultiMode(bool on);
    [DllImport("__Internal")]
    public extern static bool zalravikGetNFTMultiMode();
    [DllImport("__Internal")]
    public extern static int zalravikAddTarget(string cfg);
    [DllImport("__Internal")]
    public extern static bool zalravikRemoveTarget(int targetID);
    [DllImport("__Internal")]
    public extern static bool zalravikGetTargetTransformation(int targetID, [Out] float[] matrix);
    /// <summary>
    /// The result builder follows the same length rule as zalravikGetAlgorithmVersion. The string
    /// arguments are passed in order, each copied as a null-terminated string for the call, and i
    /// is a plain int placed between str9 and str11.
    /// </summary>
    [DllImport("__Internal")]
    public extern static int zalravikAuthEncryption(string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, StringBuilder result, int length);
    [DllImport("__Internal")]
    public extern static int zalravikRequestEncryption(string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, string str9, int i, string str11, StringBuilder result, int length);
    [DllImport("__Internal")]
    public extern static int zalravikResetMotionDetector();
    [DllImport("__Internal")]
    public extern static int zalravikDetectMotion();
    [DllImport("__Internal")]
    public extern static int zalravikGetFeaturesNumOfImage(out int keyNum);
    [DllImport("__Internal")]
    public extern static int zalravikSetMaxTargetNum(int num, int type);
    [DllImport("__Internal")]
    public extern static bool zalravikSetFarRecogMode(bool on);
    [DllImport("__Internal")]
    public extern static bool zalravikSetSideViewRecogMode(bool on);
    [DllImport("__Internal")]
    public extern static bool zalravikSetTargetHorizontal(bool on);
    [DllImport("__Internal")]
    public extern static bool zalravikSetSensorFusionMode(bool on);
    /// <summary>
    /// Takes and returns nothing, so any outcome can only be observed through later calls.
    /// </summary>
    [DllImport("__Internal")]
    public extern static void zalravikRequestCamera();
    /// <summary>
    /// Only a pointer to the array's first element reaches the library, with no count. data must
    /// hold at least as many floats as the library reads, or it reads past the end.
    /// </summary>
    [DllImport("__Internal")]
    public extern static void zalravikInputSensorData(float[] data);
}
