/*
 * Binds static C# methods to the exports of the ZalraVik native library, so the rest of the
 * program calls tracking, camera and frame functions as ordinary methods. Each declaration fixes
 * only the export name and the parameter layout, and the runtime marshals the arguments on every
 * call. Results come back in three ways: as the return value, through out parameters, or written
 * into arrays, StringBuilder buffers and raw pointers that the caller has allocated and sized
 * beforehand.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The native tracking and camera library, loaded as libZalraVik on every platform but iOS. The
/// library and each symbol are looked up on first call. bool returns and parameters use the
/// default 4-byte marshaling, as in NativeAndroidPlugin; buffers and matrices are filled in place.
/// </summary>
public class NativePluginAW
{
    [DllImport("ZalraVik")]
    public extern static bool zalravikInit();
    /// <summary>
    /// The library keeps only a function pointer to the delegate. The caller must therefore hold a
    /// managed reference to it for as long as the library may log, because a collected delegate
    /// leaves that pointer dangling.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static void zalravikRegisterLogCallback(ZalraVikPlugin.LogCallback callback);
    /// <summary>
    /// The version text is written into the builder's buffer. length tells the library how many
    /// characters it may write, so it should not exceed the builder's capacity.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetAlgorithmVersion(StringBuilder buffer, int length);
    [DllImport("ZalraVik")]
    public extern static int zalravikGetErrorType();
    [DllImport("ZalraVik")]
    public extern static bool zalravikClose();
    [DllImport("ZalraVik")]
    public extern static bool zalravikIsOpen();
    [DllImport("ZalraVik")]
    public extern static bool zalravikStop();
    /// <summary>
    /// vconf is copied to a null-terminated string for the duration of the call. cparaBuff arrives
    /// as a bare pointer, so cparaBuffLen is the only way the library learns its size and must not
    /// exceed cparaBuff.Length.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static bool zalravikStartBackgroundCamera(float nearPlane, float farPlane, string vconf, byte[] cparaBuff, int cparaBuffLen, int option1, int option2, int option3);
    /// <summary>
    /// [Out] means nothing is copied in: the caller allocates matrix with as many elements as the
    /// library writes, and the values are in the array once the call returns.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetProjectMatrix(int option1, int option2, [Out] float[] matrix);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetCameraParams(out int width, out int height);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetFrame();
    [DllImport("ZalraVik")]
    public extern static bool zalravikProcessFrame();
    /// <summary>
    /// colors is a raw address with no length. The memory behind it must stay pinned or otherwise
    /// valid during the call, and it must be large enough for a whole frame in the layout the
    /// library expects.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static bool zalravikUpdateFrame(IntPtr colors);
    [DllImport("ZalraVik")]
    public extern static bool zalravikUpdateFrame32(IntPtr colors32);
    /// <summary>
    /// Unlike the other frame updates, this one returns an int rather than a bool. It takes no
    /// buffer length, so the caller alone is responsible for smallBuffer being large enough.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static int zalravikUpdateSmallFrame32(int max_short_edge, IntPtr smallBuffer);
    [DllImport("ZalraVik")]
    public extern static bool zalravikUpdateFrameGL(int textureID);
    [DllImport("ZalraVik")]
    public extern static void zalravikSetUnityRenderTextureID(int textureID);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetTargetPatternInfo(int targetID, [Out] float[] matrix, out float width, out float height, out int imageSizeX, out int imageSizeY);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetTargetOptionBool(int targetID, int option);
    [DllImport("ZalraVik")]
    public extern static void zalravikSetTargetOptionFloat(int targetID, int option, float value);
    [DllImport("ZalraVik")]
    public extern static void zalravikSetTargetOptionBool(int targetID, int option, bool value);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetFrameDebugMode();
    [DllImport("ZalraVik")]
    public extern static void zalravikSetFrameDebugMode(bool debug);
    [DllImport("ZalraVik")]
    public extern static void zalravikSetFrameThreshold(int threshold);
    [DllImport("ZalraVik")]
    public extern static int zalravikGetFrameThreshold();
    [DllImport("ZalraVik")]
    public extern static void zalravikSetFrameThresholdMode(int mode);
    [DllImport("ZalraVik")]
    public extern static int zalravikGetFrameThresholdMode();
    [DllImport("ZalraVik")]
    public extern static int zalravikGetLabelingMode();
    [DllImport("ZalraVik")]
    public extern static void zalravikSetLabelingMode(int mode);
    [DllImport("ZalraVik")]
    public extern static void zalravikSetMatrixCodeType(int type);
    [DllImport("ZalraVik")]
    public extern static int zalravikGetMatrixCodeType();
    [DllImport("ZalraVik")]
    public extern static void zalravikSetImageProcMode(int mode);
    [DllImport("ZalraVik")]
    public extern static int zalravikGetImageProcMode();
    [DllImport("ZalraVik")]
    public extern static void zalravikSetNFTMultiMode(bool on);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetNFTMultiMode();
    [DllImport("ZalraVik")]
    public extern static int zalravikAddTarget(string cfg);
    [DllImport("ZalraVik")]
    public extern static bool zalravikRemoveTarget(int targetID);
    [DllImport("ZalraVik")]
    public extern static bool zalravikGetTargetTransformation(int targetID, [Out] float[] matrix);
    /// <summary>
    /// result receives at most length characters, by the same rule as the version buffer, and the
    /// int return is the only status the call reports.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static int zalravikAuthEncryption(string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, StringBuilder result, int length);
    [DllImport("ZalraVik")]
    public extern static int zalravikRequestEncryption(string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, string str9, int i, string str11, StringBuilder result, int length);
    [DllImport("ZalraVik")]
    public extern static int zalravikResetMotionDetector();
    [DllImport("ZalraVik")]
    public extern static int zalravikDetectMotion();
    /// <summary>
    /// There are two separate outputs: keyNum is written through the out parameter, and the int
    /// return is distinct from it.
    /// </summary>
    [DllImport("ZalraVik")]
    public extern static int zalravikGetFeaturesNumOfImage(out int keyNum);
    [DllImport("ZalraVik")]
    public extern static int zalravikSetMaxTargetNum(int num, int type);
    [DllImport("ZalraVik")]
    public extern static bool zalravikSetFarRecogMode(bool on);
    [DllImport("ZalraVik")]
    public extern static bool zalravikSetSideViewRecogMode(bool on);
    [DllImport("ZalraVik")]
    public extern static bool zalravikSetTargetHorizontal(bool on);
    [DllImport("ZalraVik")]
    public extern static bool zalravikSetSensorFusionMode(bool on);
}
