/*
 * Declares static extern entry points into the native GalleVex library so C# code can drive a
 * camera, a media player tied to a texture ID, and the Carboard calls. The class holds no managed
 * state and enforces no call order between these functions.
 */
using UnityEngine;

/// <summary>
/// Every member binds to libGalleVex. The library and each symbol are looked up on first call, so a
/// missing one throws DllNotFoundException or EntryPointNotFoundException then, not at startup.
/// Method names must match the exported symbols exactly, case included.
/// </summary>
public class NativeAndroidPlugin
{
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void CreateCamera();


    /// <summary>
    /// The bool return uses default marshalling as a 4-byte value, where any non-zero result reads
    /// as true; the other bool members behave the same way.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static bool openCamera(int direction);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void startPreview(int sizeMode);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void stopPreview();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void closeCamera();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void setDataSource(string sourcePath);
    /// <summary>
    /// The method is chosen by a string given to one shared native entry point, so a misspelt name
    /// is not caught at compile time; VideoIntMethod works the same way.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void VideoVoidMethod(string methodName);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static int VideoIntMethod(string methodName);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void setLooping(bool isLooping);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void seekTo(int cmd);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static bool CreateMediaPlayer();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static int GetCurrTextureID();
    /// <summary>
    /// textureID is handed straight to native code, and nothing on the managed side checks it
    /// first.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static bool BindMediaPlayerWithTextureID(int textureID);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void ReleaseMediaPlayer();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static bool isPlaying();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void ReleaseSurfaceTexture();
    /// <summary>
    /// The Carboard members take only an int or nothing, so they need no custom marshalling.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void CreateCarboard();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void StartCarboard(int direction);
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void PauseCarboard();
    [System.Runtime.InteropServices.DllImport("GalleVex")]
    public extern static void ResumeCarboard();
}
