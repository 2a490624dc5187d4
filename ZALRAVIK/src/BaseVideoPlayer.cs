/*
 * Defines an abstract video playback backend tied to one VideoPlayer component, which the
 * constructor stores. Subclasses must implement opening, playback control, closing and texture
 * updates, each returning an int. The base class holds the loop flag and the movie texture, and
 * gives no-op or zero defaults for timing, seeking, preparation and Android callbacks.
 * GetVideoType sorts a path into a VIDEO_PLAYER_TYPE value returned as an int.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public abstract class BaseVideoPlayer
{
	public enum VIDEO_PLAYER_TYPE { ANDROID_ASSETS = 0, BUILDIN, NETWORK }

	/// <summary>
	/// Exposed read-only through MovieTexture; the base class never assigns it, so it stays null
	/// unless a subclass sets it.
	/// </summary>
	protected Texture2D m_movieTexture;
	protected bool m_loop = false;
	/// <summary>
	/// The VideoPlayer component this backend plays for.
	/// </summary>
	protected VideoPlayer m_videoPlayer;

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	protected BaseVideoPlayer(VideoPlayer item)
	{
		m_videoPlayer = item;
	}

	abstract public int Play();
	abstract public int Stop();
	abstract public int Pause();
	abstract public int Open(string resource, System.Action<Texture2D> ready);
	abstract public int Close();
	abstract public int UpdateTexture(Texture2D texture);

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void LateUpdate()
	{

	}

	public Texture2D MovieTexture
	{
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		get { return m_movieTexture; }
	}

	public virtual bool Loop
	{
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		get
		{
			return m_loop;
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		set
		{
			m_loop = value;
		}

	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	public int GetVideoType(string path)
	{
		// BUILDIN is the fallback, returned directly for a null or empty path.
		VIDEO_PLAYER_TYPE type = VIDEO_PLAYER_TYPE.BUILDIN;
		LogUtil.Log("getVideoType------------" + path);
		if (path == null || path.Equals(""))
		{
			return (int)type;
		}

		bool isHttpUrl = path.StartsWith("http://", System.StringComparison.CurrentCultureIgnoreCase );

		// Any other path that does not begin with "://" becomes ANDROID_ASSETS (0). For example,
		// "clip.mp4" gives 0, and only a path like "://clip.mp4" stays BUILDIN (1).
		bool isAndroidAsset = !path.StartsWith("://");
		if (isHttpUrl) type = VIDEO_PLAYER_TYPE.NETWORK;
		else if (isAndroidAsset) type = VIDEO_PLAYER_TYPE.ANDROID_ASSETS;

		return (int)type;
	}
		
	/// <summary>
	/// The base reports zero duration and position and ignores seekTo; subclasses override these to
	/// give real values.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public int getDuration()
	{
		return 0;
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public int getCurrentPosition()
	{
		return 0;
	} 

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void seekTo(int msec)
	{
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void CopyVideoFileToPlatform(string path)
	{
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public bool IsNeedBindingTextureId()
	{
		return false;
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public int prepare()
	{
		return 0;
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public int prepareAsync()
	{
		return 0;
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void onAndroidPrepared(string msg)
	{
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public bool onAndroidError(string msg)
	{
		return false;
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void onAndoridCompletion(string msg)
	{
	}

	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	virtual public void onAndoridSeekComplete(string msg)
	{
	}
}
