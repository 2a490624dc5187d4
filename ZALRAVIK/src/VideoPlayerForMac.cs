/*
 * Plays a video through a native library and shows its frames in a Unity texture. The constructor
 * creates a native handle. Open registers the instance under an integer key in a static table and
 * asks the native side to open the file, passing that key and one shared callback. When the native
 * side reports the frame size, onVideoReady finds the instance by key, removes it from the table
 * and builds a BGRA texture. textureCreated then sizes a byte buffer for it and hands it to the
 * caller. UpdateTexture has native code write each frame into that buffer and uploads it, while
 * the playback methods forward to the native handle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using AOT;

public class VideoPlayerForMac : BaseVideoPlayer
{
	/// <summary>
	/// Native code calls this with the key given at open, the frame width and height, and a texture
	/// pointer that this class does not use.
	/// </summary>
	private delegate void Callback (int self, int width, int height, IntPtr texId);

	private byte[] buffer;

    /// <summary>
    /// This is the next key to hand out; each open takes the current value and then increments it,
    /// so successive opens get keys 0, 1, 2.
    /// </summary>
    static int playerCount;
    /// <summary>
    /// This maps each pending key to its instance, since only the integer crosses to native code;
    /// an entry leaves when its callback fires or its open fails.
    /// </summary>
    static Hashtable players;
    /// <summary>
    /// The one delegate handed to every native open, kept here so the collector cannot reclaim it
    /// before the native side calls it.
    /// </summary>
    static readonly Callback readyCallback = new Callback (onVideoReady);

    [MethodImpl(MethodImplOptions.NoInlining)]
    static int pushPlayer (VideoPlayerForMac player)
	{
        int key;
        key = playerCount++;
        players.Add (key, player);

		return key;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    static VideoPlayerForMac getPlayer (int index)
	{
		VideoPlayerForMac videoPlayer = null;
		if (players.ContainsKey (index)) {
			videoPlayer = players [index] as VideoPlayerForMac;
		}
		return videoPlayer;
	}

    /// <summary>
    /// The flag goes to the native player before the base class stores it, and the getter reads the
    /// stored copy.
    /// </summary>
    public override bool Loop
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            video_texture_set_loop(nativePtr, value);
            base.Loop = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return base.Loop;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static  void erasePlayer(int index) {
		if (players.ContainsKey (index)) {
			players.Remove (index);
		}

	}

	public const string LibraryName = "ZalraVikVideoPlayer";
	[DllImport (LibraryName)]
	private static extern IntPtr video_texture_init ();

	[DllImport (LibraryName)]
	private static extern void video_texture_destroy (IntPtr ptr);

	/// <summary>
	/// This frees the native handle made in the constructor once the collector finalizes the
	/// instance.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	~VideoPlayerForMac ()
	{
		video_texture_destroy (nativePtr);
	}

	//--------------Video Texture--------------
	[DllImport (LibraryName)]
	private static extern bool video_texture_open (int self, IntPtr ptr, string path, bool create_texture, Callback callback);

	[DllImport (LibraryName)]
	private static extern void video_texture_frame_update (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_frame_update2(IntPtr ptr, IntPtr buffer);

	[DllImport (LibraryName)]
	private static extern int video_texture_get_duration (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern int video_texture_get_current_time (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_seek (IntPtr ptr, int time);

	[DllImport (LibraryName)]
	private static extern void video_texture_play (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_pause (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_stop (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_close (IntPtr ptr);

	[DllImport (LibraryName)]
	private static extern void video_texture_set_loop (IntPtr ptr, bool loop);

	private Texture2D texture;
	private IntPtr nativePtr;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VideoPlayerForMac (VideoPlayer item) : base(item)
	{
		// Each instance owns one native handle, which every native call below receives.
		nativePtr = video_texture_init ();
	}

	private string path;
	public string Path { 
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
			return path;
		}
	}
	private Action<Texture2D> callback;

	[MonoPInvokeCallback (typeof(Callback))]
    [MethodImpl(MethodImplOptions.NoInlining)]
	static void onVideoReady (int self, int width, int height, IntPtr texId)
	{
		// The key is looked up and removed together, so one registration serves a single callback.
		VideoPlayerForMac player = getPlayer (self);
		erasePlayer (self);
		// BGRA is four bytes per pixel, the layout that the buffer in textureCreated is sized for.
		Texture2D tex = new Texture2D (width, height, TextureFormat.BGRA32, false);
		player.textureCreated (tex);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    void textureCreated (Texture2D texture)
	{
		// A 1920 by 1080 frame gives 1920 × 1080 × 4 = 8,294,400 bytes.
		buffer = new byte[texture.width * texture.height * 4];
		progressing = false;
		// The texture of an earlier clip is replaced by this one.
		if (this.texture != null)
			UnityEngine.Object.Destroy (this.texture);
		this.texture = texture;
		// Dropped before its one use, so the ready callback fires once per open and a callback
		// set by an Open inside it is kept.
		Action<Texture2D> ready = callback;
		callback = null;
		ready (texture);
		// The new texture is filled with a frame straight away.
		UpdateTexture (texture);
		m_videoPlayer.PlayMaterial.SetFloat ("_FlipX", 1f);
	}
	private bool progressing;

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator waitFor(float sec, Action action) {
        yield return new WaitForSeconds(sec);
		action();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Open (string resource, Action<Texture2D> ready)
	{
		// While an open is still waiting for its callback, further opens return 0 and do nothing,
		// as does a path of only whitespace.
		if (progressing) {
			return 0;
		}

		if (resource.Trim ().Length == 0) {
			return 0;
		}
		// A new path, or a missing texture, starts a native open; the current path with a texture
		// already present reuses that texture.
		if (resource != path || this.texture == null) {
			this.callback = ready;
			this.path = resource;
			progressing = true;
			int self = pushPlayer (this);
			// A true result only means the open has started, so 1 is returned now and the texture
			// arrives later through the callback.
			if (!video_texture_open (self, nativePtr, resource, false, readyCallback)) {
				// A failed open frees the player, and the next Open tries the file again.
				erasePlayer (self);
				path = null;
				progressing = false;
				return 0;
			}
		} else {
			// The caller gets the existing texture at once, and the renderer stays hidden for 0.25
			// seconds before it is shown again.
			ready (texture);
			m_videoPlayer.GetComponent<Renderer> ().enabled = false;
			m_videoPlayer.StartCoroutine ( waitFor(0.25f, () => {
				m_videoPlayer.GetComponent<Renderer> ().enabled = true;
			}));
		}

        return 1;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Play ()
	{  
		Debug.Log ("Play");

		video_texture_play (nativePtr);

		return 0;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Stop ()
	{
		video_texture_stop (nativePtr);

		return 0;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Pause ()
	{
		video_texture_pause (nativePtr);

		return 0;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Close ()
	{
		video_texture_close (nativePtr);
		// The next Open of the same path opens it again.
		path = null;

		return 0;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int UpdateTexture (Texture2D texture)
	{
		// Pinning stops the collector from moving the buffer while native code writes the frame
		// into it.
		GCHandle handle = GCHandle.Alloc (buffer, GCHandleType.Pinned);
		video_texture_frame_update2(nativePtr, handle.AddrOfPinnedObject());
		// LoadRawTextureData needs the buffer to match the texture's size and format, which
		// textureCreated ensures, and Apply uploads the result.
		texture.LoadRawTextureData (buffer);
		texture.Apply();
		handle.Free();

        return 0;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void seekTo (int msec)
	{
		video_texture_seek (nativePtr, msec);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getDuration ()
	{
		return video_texture_get_duration (nativePtr);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getCurrentPosition ()
	{
		return video_texture_get_current_time (nativePtr);
	}

    /// <summary>
    /// This sets up the shared table and counter once, before any static method uses them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static  VideoPlayerForMac ()
	{
		do {
			players = new Hashtable ();
			playerCount = 0;
		} while(false);
	}
}
