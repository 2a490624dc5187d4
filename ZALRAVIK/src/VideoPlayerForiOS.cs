/*
 * Wraps a native iOS video-texture library behind the BaseVideoPlayer interface, forwarding play,
 * pause, stop, seek and loop calls through a native handle created in the constructor and released
 * in the finalizer. Open gives the native side an integer id registered in a static table,
 * together with a static callback. When the native code reports the video size, the callback looks
 * up the player by that id, removes the entry, builds a BGRA32 texture and passes it to
 * textureCreated. UpdateTexture copies a frame into a pinned byte buffer sized from that texture
 * and uploads it. Opening the same path again while a texture exists reuses that texture instead
 * of reopening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class VideoPlayerForiOS : BaseVideoPlayer
{
    public const string LibraryName = "__Internal";

    /// <summary>
    /// Signature the native side calls when a clip is ready; self is the id from pushPlayer, and
    /// onVideoReady ignores texId.
    /// </summary>
    private delegate void Callback(int self, int width, int height, IntPtr texId);
    /// <summary>
    /// One frame at 4 bytes per pixel, allocated in textureCreated; for example, 1280x720 gives
    /// 3,686,400 bytes.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Next id to hand out; it only increases, so ids are never reused.
    /// </summary>
    static int playerCount;
    static Hashtable players;
    Texture2D texture;
    IntPtr nativePtr;

    [DllImport(LibraryName)]
    static extern IntPtr video_texture_init();
    [DllImport(LibraryName)]
    static extern void video_texture_destroy(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern bool video_texture_open(int self, IntPtr ptr, string path, bool create_texture, Callback callback);
    [DllImport(LibraryName)]
    static extern void video_texture_frame_update(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_frame_update2(IntPtr ptr, IntPtr buffer);
    [DllImport(LibraryName)]
    static extern int video_texture_get_duration(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern int video_texture_get_current_time(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_seek(IntPtr ptr, int time);
    [DllImport(LibraryName)]
    static extern void video_texture_play(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_pause(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_stop(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_close(IntPtr ptr);
    [DllImport(LibraryName)]
    static extern void video_texture_set_loop(IntPtr ptr, bool loop);

    public VideoPlayerForiOS(VideoPlayer item) : base(item)
    {
        nativePtr = video_texture_init();
    }

    static VideoPlayerForiOS()
    {
        playerCount = 0;
        players = new Hashtable();
    }

    /// <summary>
    /// Under AOT compilation only a static method with this attribute can be handed to native code,
    /// so the instance is found through the id table.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(Callback))]
    private static void onVideoReady(int self, int width, int height, IntPtr texId)
    {
        var player = getPlayer(self);

        // Removing the entry means each id serves a single ready callback.
        erasePlayer(self);

        // BGRA32 uses 4 bytes per pixel, matching the buffer size computed in textureCreated.
        var texture = new Texture2D(width, height, TextureFormat.BGRA32, false);
        player.textureCreated(texture);
    }

    private static int pushPlayer(VideoPlayerForiOS player)
    {
        // For example, the first call returns 0 and leaves playerCount at 1.
        var self = playerCount;
        playerCount = self + 1;
        players.Add(self, player);
        return self;
    }

    private static VideoPlayerForiOS getPlayer(int index)
    {
        VideoPlayerForiOS player = null;
        if (players.ContainsKey(index))
            player = players[index] as VideoPlayerForiOS;
        return player;
    }

    public override bool Loop
    {
        get => base.Loop;
        set
        {
            // The native loop flag is set, then the base value is kept so the getter reports it.
            video_texture_set_loop(nativePtr, value);
            base.Loop = value;
        }
    }

    private static void erasePlayer(int index)
    {
        if (players.ContainsKey(index))
            players.Remove(index);
    }

    public string Path
    {
        get => path;
    }
    void textureCreated(Texture2D texture)
    {
        // The buffer is resized for each new texture before UpdateTexture below reads into it.
        buffer = new byte[texture.width * texture.height * 4];
        // Clearing the flag lets Open accept requests again.
        progressing = false;
        // The texture of an earlier clip is replaced by this one.
        if (this.texture != null)
            UnityEngine.Object.Destroy(this.texture);
        this.texture = texture;
        // The callback is cleared before it runs, so it is invoked only once per open and a
        // callback set by an Open inside it is kept.
        Action<Texture2D> ready = callback;
        callback = null;
        ready(texture);
        UpdateTexture(texture);
        m_videoPlayer.PlayMaterial.SetFloat("_FlipX", 1);
    }

    IEnumerator waitFor(float sec, Action action)
    {
        yield return new WaitForSeconds(sec);
        action();
    }
    /// <summary>
    /// Releases the native handle obtained in the constructor.
    /// </summary>
    ~VideoPlayerForiOS()
    {
        video_texture_destroy(nativePtr);
    }
    public override int Play()
    {
        video_texture_play(nativePtr);
        return 0;
    }
    public override int Stop()
    {
        video_texture_stop(nativePtr);
        return 0;
    }
    public override int Pause()
    {
        video_texture_pause(nativePtr);
        return 0;
    }

    string path;

    Action<Texture2D> callback;
    public override int Open(string resource, Action<Texture2D> ready)
    {
        // While an open is pending, and for an empty or whitespace-only path, Open returns 0 and
        // changes nothing.
        if (progressing) return 0;
        if (resource.Trim().Length == 0)
            return 0;
        // The native open happens only for a new path or when no texture has been created yet.
        if (resource != path || texture == null)
        {
            callback = ready;
            path = resource;
            progressing = true;
            int self = pushPlayer(this);
            if (!video_texture_open(
                self,
                nativePtr,
                resource,
                false,
                onVideoReady
            ))
            {
                // A failed open frees the player, and the next Open tries the file again.
                erasePlayer(self);
                path = null;
                progressing = false;
                return 0;
            }
        }
        else
        {
            ready(texture);
            // On reuse the renderer is hidden and a coroutine on the VideoPlayer turns it back on
            // after 0.25 seconds.
            m_videoPlayer.GetComponent<Renderer>().enabled = false;
            m_videoPlayer.StartCoroutine(waitFor(0.25f, () => m_videoPlayer.GetComponent<Renderer>().enabled = true));
        }
        return 1;
    }

    bool progressing = false;

    public override int Close()
    {
        video_texture_close(nativePtr);
        // The next Open of the same path opens it again.
        path = null;
        return 0;
    }

    public override int UpdateTexture(Texture2D texture)
    {
        GCHandle handle;
        // Pinning stops the garbage collector from moving the array while native code writes the
        // frame into it; the handle is freed once LoadRawTextureData has copied the bytes.
        handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        video_texture_frame_update2(nativePtr, handle.AddrOfPinnedObject());
        texture.LoadRawTextureData(buffer);
        handle.Free();
        texture.Apply();
        return 0;
    }

    public override void seekTo(int msec)
    {
        video_texture_seek(nativePtr, msec);
    }

    public override int getDuration()
    {
        return video_texture_get_duration(nativePtr);
    }

    public override int getCurrentPosition()
    {
        return video_texture_get_current_time(nativePtr);
    }
}
