/*
 * Drives Android video playback through NativeAndroidPlugin, with the picture rendered into a
 * Unity Texture2D by events sent to a native rendering library. Open binds a media player to the
 * texture's native ID and prepares the clip. When onAndroidPrepared is invoked, it parks the
 * player at the start and starts a frame countdown. LateUpdate then pushes frames into the texture
 * and finally hands it to the callback given to Open. Transport calls are forwarded to the plugin
 * by method name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public class VideoPlayerForAndroid : BaseVideoPlayer
{
    /// <summary>
    /// -1 until Open binds a media player; after that, the native ID of m_movieTexture, compared
    /// with the plugin's current texture ID to tell whether this binding is still current.
    /// </summary>
    private int nativeTextureID;
    /// <summary>
    /// Callback from the latest Open; LateUpdate calls it with m_movieTexture once the countdown
    /// reaches zero.
    /// </summary>
    private Action<Texture2D> prepared;
    private bool needPlay;
    /// <summary>
    /// Value Open returns: 0 after a fresh bind and prepare, -1 when the existing binding was
    /// reused.
    /// </summary>
    private int isDoOpen;
    /// <summary>
    /// -1 keeps LateUpdate idle; a positive value counts frames still to push into the texture; 0
    /// means the countdown has run out.
    /// </summary>
    private int frameCountdown;
    /// <summary>
    /// True while the callback is still owed for the current countdown, so it fires once per
    /// countdown.
    /// </summary>
    private bool needUpdateSize;

    public VideoPlayerForAndroid(VideoPlayer item) : base(item)
    {
        this.nativeTextureID = -1;
        this.prepared = null;
        this.needPlay = false;
        this.isDoOpen = 0;
        this.frameCountdown = -1;
        this.needUpdateSize = false;
    }

    [DllImport("GalleVex")]
    private static extern IntPtr GetRenderEventFunc();
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void initRender()
    {
        // Sends event 0 to the native render callback through GL.IssuePluginEvent.
        GL.IssuePluginEvent(GetRenderEventFunc(), 0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Play()
    {
        NativeAndroidPlugin.VideoVoidMethod("start");
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Pause()
    {
        // pause is sent only while the plugin reports playback, so pausing an idle player makes no
        // native call.
        if (this.isMediaPlaying())
        {
            NativeAndroidPlugin.VideoVoidMethod("pause");
        }
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Stop()
    {
        NativeAndroidPlugin.VideoVoidMethod("stopVideo");
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Open(string resource, Action<Texture2D> ready)
    {
        // The 960x540 RGBA32 texture is created once and reused by every later Open.
        if (m_movieTexture == null)
            m_movieTexture = new Texture2D(960, 540, TextureFormat.RGBA32, false);
        // A new binding is made when none exists yet or when the plugin's current texture ID no
        // longer matches this one.
        if ((this.nativeTextureID == -1) || (this.nativeTextureID != NativeAndroidPlugin.GetCurrTextureID()))
        {
            // Only a mismatch tears down the old player state first; this also happens when
            // nativeTextureID is -1 and the plugin reports any other ID.
            if (this.nativeTextureID != NativeAndroidPlugin.GetCurrTextureID())
            {
                NativeAndroidPlugin.VideoVoidMethod("reset");
                NativeAndroidPlugin.ReleaseSurfaceTexture();
            }
            this.nativeTextureID = m_movieTexture.GetNativeTextureID();
            this.CreateMediaPlayerOnTextureId(this.nativeTextureID);
            // A null or empty resource skips setDataSource and setLooping.
            if ((resource != null) && (resource.Length > 0))
            {
                this.setDataSource(resource);
                this.setLooping(m_loop);
            }
            // The countdown stays idle until onAndroidPrepared restarts it, so LateUpdate neither
            // updates the texture nor calls back meanwhile.
            this.frameCountdown = -1;
            this.prepare();
            this.needPlay = false;
            this.isDoOpen = 0;
        }
        else
        {
            // With the binding already current, one texture update is scheduled and the callback
            // follows on the next LateUpdate, without preparing again.
            this.isDoOpen = -1;
            this.StartFrameCountdown(1);
        }
        // LateUpdate reads this only later, so the reuse path may start its countdown before the
        // assignment.
        this.prepared = ready;
        return this.isDoOpen;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void LateUpdate()
    {
        // Trace for a countdown of 3: three calls each decrement it (3 to 2 to 1 to 0) and push a
        // frame, the fourth calls prepared once and clears needUpdateSize, and later calls do
        // nothing until a new countdown starts.
        if (this.frameCountdown == -1)
            return;
        if (this.frameCountdown > 0)
        {
            this.frameCountdown--;
            this.UpdateTexture(m_movieTexture);
        }
        else if (this.needUpdateSize)
        {
            this.needUpdateSize = false;
            this.prepared(m_movieTexture);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StartFrameCountdown(int step)
    {
        this.frameCountdown = step;
        this.needUpdateSize = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateMediaPlayerOnTextureId(int textureId)
    {
        LogUtil.Log("---ZalraVik CreateMediaPlayerOnTextureId  textureId ---" + textureId, null);
        NativeAndroidPlugin.CreateMediaPlayer();
        NativeAndroidPlugin.BindMediaPlayerWithTextureID(textureId);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Close() { NativeAndroidPlugin.VideoVoidMethod("reset"); return 0; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setDataSource(string VideoPath) { NativeAndroidPlugin.setDataSource(VideoPath); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int prepareAsync() { NativeAndroidPlugin.VideoVoidMethod("prepareAsync"); return 0; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int prepare() { NativeAndroidPlugin.VideoVoidMethod("prepare"); return 0; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setLooping(bool isLoop) { NativeAndroidPlugin.setLooping(isLoop); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void seekTo(int msec) { NativeAndroidPlugin.seekTo(msec); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getCurrentPosition() { return NativeAndroidPlugin.VideoIntMethod("getCurrentPosition"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getDuration() { return NativeAndroidPlugin.VideoIntMethod("getDuration"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Release() { NativeAndroidPlugin.ReleaseMediaPlayer(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool isMediaPlaying()
    {
        return NativeAndroidPlugin.isPlaying();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int UpdateTexture(Texture2D texture)
    {
        // Sends event 5 to the native render callback; the texture argument is not read.
        GL.IssuePluginEvent(GetRenderEventFunc(), 5);
        return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void CopyVideoFileToPlatform(string path)
    {
        string targetPath = path;
        int videoType = this.GetVideoType(path);
        // ANDROID_ASSETS clips are cached under temporaryCachePath with the same relative path;
        // other paths are checked and written as given.
        if (videoType == (int)VIDEO_PLAYER_TYPE.ANDROID_ASSETS)
        {
            targetPath = System.IO.Path.Combine(UnityEngine.Application.temporaryCachePath, targetPath);
        }
        // An existing file is left alone, so the copy from streamingAssetsPath happens at most
        // once per target.
        if (!System.IO.File.Exists(targetPath))
        {
            UnityEngine.WWW www = new UnityEngine.WWW(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, path));
            // Busy-waits on the calling thread until the WWW request completes, blocking for the
            // whole read.
            while (!www.isDone)
            {
            }
            // On a request error nothing is written.
            if (string.IsNullOrEmpty(www.error))
            {
                System.IO.File.WriteAllBytes(targetPath, www.bytes);
            }
            else
            {
                return;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void onAndroidPrepared(string msg)
    {
        // start followed by pause and seekTo(0) leaves the player paused at the beginning; the
        // countdown of 3 then pushes three frames before the Open callback gets the texture.
        NativeAndroidPlugin.VideoVoidMethod("start");
        NativeAndroidPlugin.VideoVoidMethod("pause");
        this.seekTo(0);
        this.StartFrameCountdown(3);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool onAndroidError(string msg)
    {
        // Every error message yields false without further action.
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void onAndoridCompletion(string msg)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void onAndoridSeekComplete(string msg)
    {
    }
}
