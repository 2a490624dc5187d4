/*
 * Shows a video on this object's renderer, taken either from a local file (streaming assets, or
 * the temporary cache on Android) or from a web URL that is downloaded once and cached as
 * "<id>.mp4", where the id comes from the nearest parent ZalraVikTarget. Awake loads the loading,
 * error and play materials, creates the platform player through VideoPlayerFactory, and lets
 * InitVideoPlayer choose the path and the starting state. Update drives a pending download and
 * animates the loading material while loading, and copies frames into the texture while running.
 * OnEnable registers with the shared VideoControl and starts playback when a file is available.
 * The download callbacks move the state to running or error, and OnDisable turns error back into
 * loading so the download is retried on the next enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Ripple.Operation;



public class VideoPlayer : MonoBehaviour
{
    protected enum EnableState
    {
        enable = 0,
        disable = 1
    }
    /// <summary>
    /// The last control action requested, which OnVideoTextureReady reads: it auto-plays only from
    /// READY or PLAYING, so a paused or stopped player stays that way when its texture is reopened.
    /// </summary>
    protected enum PlayState
    {
        READY = 0,
        PLAYING = 1,
        PAUSE = 2,
        STOP = 3
    }
    
    
    /// <summary>
    /// Play, Pause, Stop, seekTo and the getters do nothing, or return 0, unless the state is
    /// running.
    /// </summary>
    public enum VideoState
    {
        loading = 0,
        running = 1,
        error = 2
    }

    //播放视频路径
    public string m_localPath;
    /// <summary>
    /// Used as the download URL when m_isLocal is false, and passed with the target id to
    /// needUpdateVideo and updateVideoList.
    /// </summary>
    public string m_webUrl;
    public bool m_isLocal;
    public bool m_isLoop;
    private BaseVideoPlayer bvp;
    public bool m_isFirstCreate;
    public bool m_autoPlay;
    private Material m_mLoad;
    private Material m_mPlay;
    public Material PlayMaterial
    {
        get
        {
            return this.m_mPlay;
        }
    }
    private Material m_mError;
    private Texture2D m_tLoad;
    private Texture2D m_tError;
    private Texture2D m_movieTexture;
    /// <summary>
    /// Stays false from PlayVideo until OnVideoTextureReady, so Update never pushes frames into a
    /// texture that is being reopened.
    /// </summary>
    private bool needUpdateTexture;
    /// <summary>
    /// Holds the URL while a download is pending, then the path of the cached or local file.
    /// </summary>
    private string m_videoPath;
    /// <summary>
    /// When true, the next OnEnable only marks the component enabled and returns, skipping
    /// registration and playback.
    /// </summary>
    private bool m_isFirstOnEnable;
    /// <summary>
    /// m_needDownLoad asks Update for a download, and m_isdownLoading blocks a second one while a
    /// request is in flight.
    /// </summary>
    private bool m_needDownLoad;
    private bool m_isdownLoading;
    public VideoState m_videoState;
    protected EnableState m_enableState;
    private PlayState pState;
    /// <summary>
    /// The local scale captured in Awake, restored by FixPlayer and OnDisable after
    /// HandleDownLoadError has resized the object.
    /// </summary>
    private Vector3 scale;
    private bool isNewPlayer;
    VideoControl videoControl;

    /// <summary>
    /// Kept so that OnDisable can cancel a live download.
    /// </summary>
    private Ripple.Operation.Request request;
    protected void Awake()
    {
        if (m_mLoad == null)
        {
            m_mLoad = Resources.Load<Material>("Materials/ZALRAVIK_LOADING");
        }
        if (m_mError == null)
        {
            m_mError = Resources.Load<Material>("Materials/ZALRAVIK_FAILED");
        }
        if (m_mPlay == null)
        {
            m_mPlay = Resources.Load<Material>("Materials/ZALRAVIK_VIDEO");
        }
        // The play material shows the whole texture, with no offset and a scale of 1.
        this.m_mPlay.SetTextureOffset("_MainTex", new Vector2(0f, 0f));
        this.m_mPlay.SetTextureScale("_MainTex", new Vector2(1f, 1f));
        if (m_tLoad == null)
        {
            m_tLoad = Resources.Load<Texture2D>("loading");
        }
        if (m_tError == null)
        {
            m_tError = Resources.Load<Texture2D>("error");
        }
        m_mLoad.mainTexture = m_tLoad;
        // The loading texture is treated as a vertical strip of five frames: a y scale of -0.2
        // shows one fifth of it, and an x scale of -1 with an x offset of 1 mirrors it
        // horizontally.
        this.m_mLoad.SetTextureOffset("_MainTex", new Vector2(1f, -0.2f));
        this.m_mLoad.SetTextureScale("_MainTex", new Vector2(-1f, -0.2f));
        this.m_videoState = VideoState.loading;
        this.m_enableState = VideoPlayer.EnableState.disable;
        // The platform player must exist before OnEnable, which Unity runs after Awake, reaches
        // PlayVideo.
        bvp = VideoPlayerFactory.create(this);
        bvp.Loop = m_isLoop;
        bvp.CopyVideoFileToPlatform(m_localPath);

        InitVideoPlayer();
        this.scale = transform.localScale;
    }

    public void OnEnable()
    {
        this.m_enableState = VideoPlayer.EnableState.enable;

        if (m_isFirstOnEnable)
        {
            m_isFirstOnEnable = false;
            return;
        }

        if (videoControl == null)
        {
            videoControl = VideoControl.getInstance();
        }
        // The returned flag is true only for a fresh registration, and only that case resets
        // pState to READY.
        isNewPlayer = videoControl.AddVideoPlayer(this);

        // A count above one means another player is already registered. This one logs an error,
        // and OnDownLoadVideoFail then re-enables its renderer with the error image.
        if (videoControl.getVideoListCount() > 1)
        {
            UnityEngine.Debug.LogError("Not support multi Video");
            playOriginScale();
            GetComponent<Renderer>().enabled = false;
            OnDownLoadVideoFail("");
            return;
        }

        if (isNewPlayer)
        {
            pState = PlayState.READY;
        }

        if (m_isLocal)
        {
            m_videoState = VideoState.running;
        }
        else
        {
            string id = GetCurrentTargetID();
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            bool hasFile = true;
            // The file's existence is checked only when needUpdateVideo reports an update.
            // Otherwise hasFile stays true and the cached copy is assumed to be present.
            if (ZalraVikUtils.needUpdateVideo(id, m_videoPath))
            {
                hasFile = File.Exists(m_videoPath);
            }
            if (hasFile)
            {
                m_videoState = VideoState.running;
            }
        }

        // While still loading, Update performs the download, and OnDownLoadVideoSucccess starts
        // playback.
        if (m_videoState == VideoState.loading)
        {
            return;
        }
        PlayVideo();
    }

    /// <summary>
    /// Resets to a fresh player: pState READY, full-screen off, original scale. It plays when a
    /// local or existing file is available and otherwise falls back to loading.
    /// </summary>
    public void FixPlayer()
    {
        isNewPlayer = true;
        pState = PlayState.READY;
        playOriginScale();
        transform.localScale = scale;
        if (m_isLocal)
        {
            m_videoState = VideoState.running;
        }
        else if (File.Exists(m_videoPath))
        {
            m_videoState = VideoState.running;
        }

        if (m_videoState == VideoState.running)
        {
            PlayVideo();
        }
        else
        {
            m_videoState = VideoState.loading;
        }
    }


    protected void LateUpdate()
    {
        bvp.LateUpdate();
    }
    protected void Update()
    {
        switch (m_videoState)
        {
            case VideoState.running:
                // Frames are copied only after OnVideoTextureReady has supplied m_movieTexture.
                if (needUpdateTexture)
                {
                    bvp.UpdateTexture(m_movieTexture);
                }
                break;
            case VideoState.loading:
                if (m_needDownLoad && !m_isdownLoading)
                {
                    // Both flags are set before DownLoadVideo, so a synchronous failure inside it
                    // still leaves them cleared by OnDownLoadVideoFail.
                    m_isdownLoading = true;
                    m_needDownLoad = false;
                    DownLoadVideo();
                }
                UpdateLoading();
                break;
            case VideoState.error:

                // Nothing is done in error until OnDisable resets the state to loading.
                return;
        }

    }
    protected void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Application.isPlaying)
            {
                // Deactivating the object runs OnDisable, which pauses playback and cancels any
                // live download.
                this.transform.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Pauses the player unless in error, and unregisters from VideoControl. An error state becomes
    /// loading with a download re-armed and the scale restored. A live request is cancelled and
    /// re-armed for the next enable.
    /// </summary>
    protected void OnDisable()
    {
        if (this.m_videoState != VideoState.error && bvp != null)
        {
            bvp.Pause();
        }
        VideoControl.getInstance().RemovePlayer(this);

        if (this.m_videoState == VideoState.error)
        {
            this.m_needDownLoad = true;
            GetComponent<Renderer>().material = this.m_mLoad;
            this.transform.localScale = scale;
            this.m_videoState = VideoState.loading;
        }
        this.m_enableState = VideoPlayer.EnableState.disable;

        // request.live guards against cancelling a request that has finished or was never made.
        if (request == null || !request.live)
        {
            return;
        }
        this.m_needDownLoad = true;
        this.m_isdownLoading = false;
        request.Cancel();

    }
    protected void OnDestroy()
    {
        if (this.bvp != null)
        {
            this.bvp.Pause();
        }
        this.bvp = null;
    }
    protected void OnApplicationQuit()
    {
        if (this.bvp != null)
        {
            this.bvp.Pause();
        }
        this.bvp = null;
    }
    /// <summary>
    /// Stores the cached path and marks the video running. Playback starts at once only while
    /// enabled; otherwise the next OnEnable plays it.
    /// </summary>
    private void OnDownLoadVideoSucccess(string videoPath)
    {
        this.m_needDownLoad = false;
        this.m_isdownLoading = false;
        m_videoPath = videoPath;
        this.m_videoState = VideoState.running;
        if (this.m_enableState == EnableState.enable)
        {
            m_isFirstOnEnable = false;
            PlayVideo();
        }

    }
    private void OnDownLoadVideoFail(string error)
    {
        this.m_needDownLoad = false;
        this.m_isdownLoading = false;
        this.m_videoState = VideoState.error;
        HandleDownLoadError();
        LogUtil.Log("DownLoad Video Fail:" + error);
    }
    /// <summary>
    /// For example, an m_localPath of "a.mp4" gives streamingAssetsPath/a.mp4, or
    /// temporaryCachePath/a.mp4 on Android. For remote video it either schedules a download or
    /// points at the cached copy.
    /// </summary>
    private void InitVideoPlayer()
    {
        if (this.m_isLocal)
        {
            m_videoPath = Path.Combine(Application.streamingAssetsPath, m_localPath);
            if (Application.platform == RuntimePlatform.Android)
            {
                m_videoPath = Path.Combine(Application.temporaryCachePath, m_localPath);
            }
            this.m_videoState = VideoState.running;
        }
        else
        {
            m_videoPath = m_webUrl;
            string id = GetCurrentTargetID();
            // Without an enclosing ZalraVikTarget the player never leaves the loading state.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            bool isNeedReDown = ZalraVikUtils.needUpdateVideo(id, m_videoPath);
            if (isNeedReDown)
            {
                m_needDownLoad = true;
                this.m_videoState = VideoState.loading;
            }
            else
            {
                // This is the same "<id>.mp4" file under the Video folder that DownLoadVideo
                // writes.
                m_videoPath = Path.Combine(ZalraVikFileUtil.getCloudResourcePath() + "/Video", id + ".mp4");
                m_videoState = VideoState.running;
            }
        }
    }
    private void PlayVideo()
    {
        needUpdateTexture = false;
        // The renderer stays hidden until bvp.Open calls back OnVideoTextureReady with the first
        // texture.
        GetComponent<Renderer>().enabled = false;
        bvp.Open(m_videoPath, this.OnVideoTextureReady);
    }
    /// <summary>
    /// Walks up the parents and returns the NFTDataName of the nearest ZalraVikTarget, or null if
    /// there is none.
    /// </summary>
    private string GetCurrentTargetID()
    {
        string targetId = null;
        if (this.gameObject == null)
        {
            return null;
        }
        Transform parent = gameObject.transform.parent;
        while (parent != null)
        {
            ZalraVikTarget target = parent.GetComponent<ZalraVikTarget>();
            if (target != null)
            {
                targetId = target.NFTDataName;
                break;
            }
            parent = parent.parent;
        }
        return targetId;
    }

    private void UpdateLoading()
    {
        if (m_videoState == VideoState.error)
        {
            return;
        }
        // The animation runs at six frames per second over five frames. For example, Time.time 1.0
        // gives 6 % 5 = 1, and the y offset is -0.2 + 1 × -0.2 = -0.4.
        int frame = (int)(Time.time * 6f);
        frame %= 5;
        Vector2 frameScale = new Vector2(-1f, -0.2f);
        float column = 0f;
        float row = frame % 5;
        // column is always 0, so the x offset stays 1. The negative x scale mirrors the frame
        // horizontally, and only the y offset steps between frames.
        Vector2 offset = new Vector2(1f - column * frameScale.x, frameScale.y + row * frameScale.y);
        this.m_mLoad.SetTextureOffset("_MainTex", offset);
        this.m_mLoad.SetTextureScale("_MainTex", frameScale);
        GetComponent<Renderer>().material = this.m_mLoad;
    }
    /// <summary>
    /// Resizes the object to the error image's aspect ratio, keeping the smaller of the x and z
    /// scales. For example, with x=1, z=2 and a 200×100 image, x stays 1 and z becomes 1×100/200 =
    /// 0.5. When x equals z, both are kept.
    /// </summary>
    private void HandleDownLoadError()
    {
        if (transform == null)
            return;
        if (m_tError == null)
            return;
        int errorWidth = m_tError.width;
        int errorHeight = m_tError.height;

        float tempScaleX = transform.localScale.x;
        float tempScaleZ = transform.localScale.z;
        float minScale;
        if (tempScaleX < tempScaleZ)
        {
            minScale = tempScaleX;
        }
        else
        {
            minScale = tempScaleZ;
        }

        float newX;
        if (minScale == tempScaleX)
        {
            newX = tempScaleX;
        }
        else
        {
            newX = minScale * errorWidth / errorHeight;
        }
        float newZ;
        if (minScale == tempScaleZ)
        {
            newZ = tempScaleZ;
        }
        else
        {
            newZ = minScale * errorHeight / errorWidth;
        }
        // The y scale is set to 0, flattening the object while the error image is shown.
        transform.localScale = new Vector3(newX, 0, newZ);

        this.m_mError.mainTexture = m_tError;
        m_mError.SetTextureOffset("_MainTex", new Vector2(0, 0));
        m_mError.SetTextureScale("_MainTex", new Vector2(1, 1));
        GetComponent<Renderer>().material = m_mError;
        GetComponent<Renderer>().enabled = true;

    }

    /// <summary>
    /// Makes sure the Video folder exists, fails at once on an empty URL or with no network, and
    /// otherwise queues a request with a 300-second timeout. The id is read when the call is made,
    /// not when the request completes.
    /// </summary>
    public void DownLoadVideo()
    {
        string id = GetCurrentTargetID();
        string url = this.m_videoPath;

        var videoPath = Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "Video");
        if (!Directory.Exists(videoPath))
        {
            Directory.CreateDirectory(videoPath);
        }

        if (string.IsNullOrEmpty(url))
        {
            OnDownLoadVideoFail("url is null or empty");
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnDownLoadVideoFail("Network unavaliable");
            return;
        }

        request = new Ripple.Operation.Request(url);
        request.Timeout = TimeSpan.FromSeconds(300);
        request.OnComplete.Add(entry =>
        {
            Ripple.Operation.Request finished = (Ripple.Operation.Request)entry;
            if (finished.error == null)
            {
                // The whole response is read into memory, written to "<id>.mp4", and the temporary
                // response file is then deleted.
                ZalraVikFileUtil.saveByte(File.ReadAllBytes(finished.responseFile), Path.Combine(videoPath, id + ".mp4"));
                // Records the URL against the id, the same pair that InitVideoPlayer and OnEnable
                // pass to needUpdateVideo.
                ZalraVikUtils.updateVideoList(id, url);
                File.Delete(finished.responseFile);
                OnDownLoadVideoSucccess(Path.Combine(videoPath, id + ".mp4"));
                LogUtil.Log("downLoadVideo success");
            }
            else
            {
                LogUtil.Log("downLoadVideo error: " + finished.error);
                OnDownLoadVideoFail(finished.error);
            }
        });
        request.OnProgress.Add((p_entry, p_progress) =>
        {
            LogUtil.Log(p_progress);
        });

        // The request only runs once the shared queue processes it, so the completion callback
        // arrives later.
        Single<Ripple.Operation.Queue>.instance().Add(request);
    }

    /// <summary>
    /// These receive native media player events as string messages and hand them on unchanged to
    /// the platform player.
    /// </summary>
    private void onMediaPlayerPrepared(string msg)
    {
        bvp.onAndroidPrepared(msg);
    }

    private void onMediaPlayerError(string msg)
    {
        bvp.onAndroidError(msg);
    }

    private void onMediaPlayerCompletion(string msg)
    {
        bvp.onAndoridCompletion(msg);
    }

    private void onMediaPlayerSeekComplete(string msg)
    {
        bvp.onAndoridSeekComplete(msg);
    }

    /// <summary>
    /// Ignored in error. Otherwise it swaps in the play material, shows the renderer, rewinds a
    /// newly registered player to 0, and auto-plays if allowed.
    /// </summary>
    private void OnVideoTextureReady(Texture2D texture)
    {
        if (m_videoState == VideoState.error)
            return;
        this.m_movieTexture = texture;
        this.m_mPlay.mainTexture = m_movieTexture;
        GetComponent<Renderer>().material = this.m_mPlay;
        GetComponent<Renderer>().enabled = true;
        if (isNewPlayer)
        {
            seekTo(0);
        }
        if (m_autoPlay && (pState == PlayState.READY || pState == PlayState.PLAYING))
        {
            Play();
        }
        // Set last, so Update starts copying frames only after the material and texture are in
        // place.
        needUpdateTexture = true;
    }
    public void Play()
    {
        if (bvp == null)
        {
            return;
        }
        if (m_videoState != VideoState.running)
        {
            return;
        }

        // pState is updated only after the call, and only when both guards pass.
        bvp.Play();
        pState = PlayState.PLAYING;
    }
    public void Pause()
    {
        if (bvp == null)
        {
            return;
        }
        if (m_videoState != VideoState.running)
        {
            return;
        }
        bvp.Pause();
        pState = PlayState.PAUSE;
    }
    public void Stop()
    {
        if (bvp == null)
        {
            return;
        }
        if (m_videoState != VideoState.running)
        {
            return;
        }


        bvp.Stop();
        pState = PlayState.STOP;
    }
    /// <summary>
    /// Returns 0 after OnDestroy or OnApplicationQuit, since both set bvp to null, and also
    /// whenever the state is not running.
    /// </summary>
    public int getDuration()
    {
        if (bvp == null)
        {
            return 0;
        }
        if (m_videoState != VideoState.running)
        {
            return 0;
        }
        return bvp.getDuration();
    }
    public int getCurrentPosition()
    {
        if (bvp == null)
        {
            return 0;
        }
        if (m_videoState != VideoState.running)
        {
            return 0;
        }
        return bvp.getCurrentPosition();
    }

    public void seekTo(int msec)
    {
        if (bvp == null)
        {
            return;
        }
        if (m_videoState != VideoState.running)
        {
            return;
        }
        bvp.seekTo(msec);
    }

    /// <summary>
    /// Sets PlayFullScreen on the nearest ZalraVikTarget and the nearest
    /// ZalraVikBaseObjectMonoBehaviour at or above this object, on both when both exist.
    /// </summary>
    public void playFullScreen()
    {
        {
            ZalraVikTarget markerTarget = this.GetComponentInParent<ZalraVikTarget>();
            if (markerTarget != null)
            {
                markerTarget.PlayFullScreen = true;
            }
        }
        {
            ZalraVikBaseObjectMonoBehaviour nftTarget = this.GetComponentInParent<ZalraVikBaseObjectMonoBehaviour>();
            if (nftTarget != null)
            {
                nftTarget.PlayFullScreen = true;
            }
        }
    }

    /// <summary>
    /// The same search as playFullScreen, clearing the flag instead. OnEnable and FixPlayer call it
    /// to leave full screen.
    /// </summary>
    public void playOriginScale()
    {
        {
            ZalraVikTarget markerTarget = this.GetComponentInParent<ZalraVikTarget>();
            if (markerTarget != null)
            {
                markerTarget.PlayFullScreen = false;
            }
        }
        {
            ZalraVikBaseObjectMonoBehaviour nftTarget = this.GetComponentInParent<ZalraVikBaseObjectMonoBehaviour>();
            if (nftTarget != null)
            {
                nftTarget.PlayFullScreen = false;
            }
        }
    }
}
