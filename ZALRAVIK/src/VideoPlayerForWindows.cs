/*
 * Plays video on Windows through a DSVideoPlayer shared via ZalraVikVpManager, copying each
 * decoded frame into a Texture2D on the CPU. An instance claims the shared player in Open by
 * writing its own ID into CurrentID, and Open skips reloading when that claim and the clip still
 * match. Open sizes the texture and a Color32 buffer to the clip's dimensions; UpdateTexture then
 * fills the buffer from the player and uploads it. The int-returning methods give 1 when there is
 * no player; Open also gives 1 when it reuses the texture or the clip has no size.
 */
using ZALRAVIK.SDK.Util;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class VideoPlayerForWindows : BaseVideoPlayer
{
    /// <summary>
    /// Shared player; when null, each method skips its work and returns 1, or 0 for the position
    /// queries.
    /// </summary>
    private ZALRAVIK.SDK.Util.DSVideoPlayer player;
    /// <summary>
    /// CPU-side buffer of width times height pixels, refilled by GetFrame and reused across opens
    /// of clips of the same size.
    /// </summary>
    private Color32[] m_frameData;
    private int m_videoWidth;
    private int m_videoHeight;
    /// <summary>
    /// Written to the player's CurrentID on Open and given back to the manager in the finalizer.
    /// </summary>
    private int m_videoPlayerId;
    /// <summary>
    /// Clip last opened by this instance, compared in Open to decide on reuse.
    /// </summary>
    private string m_resource;
    private delegate void DelegateOnPrepared(int msg);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public VideoPlayerForWindows(VideoPlayer item) : base(item)
    {
        // Each instance takes an ID from ZalraVikVpManager; the shared player's CurrentID tells
        // which instance owns it.
        m_videoPlayerId = ZalraVikVpManager.Instance.CreateVideoPlayerID();
        player = ZalraVikVpManager.Instance.CreateSingleDSVideoPlayer();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    ~VideoPlayerForWindows()
    {
        // Runs on the finalizer thread, so the ID returns to the manager only when the object is
        // collected, not on Close.
        ZalraVikVpManager.Instance.ReleaseVideoPlayerID(m_videoPlayerId);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Play()
    {
        int result;
        if (player != null)
        {
            // When a non-looping clip sits at its end (position equals duration), the player is
            // stopped before Play is sent.
            if (!m_loop && (getCurrentPosition() == getDuration()))
                player.Stop();
            player.Play();
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Stop()
    {
        int result;
        if (player != null)
        {
            player.Stop();
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Pause()
    {
        int result;
        if (player != null)
        {
            player.Pause();
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Open(string resource, Action<Texture2D> prepareTexture)
    {
        int result;
        // When this instance already owns the player with the same clip, the existing texture is
        // handed back and 1 is returned without reopening.
        if (player != null && player.CurrentID == m_videoPlayerId && resource == m_resource)
        {
            prepareTexture(m_movieTexture);
            result = 1;
        }
        else
        {
            if (player == null)
                result = 1;
            else
            {
                // Claims the shared player; the instance whose ID is replaced fails the reuse
                // check on its next Open and reloads its own clip.
                player.CurrentID = m_videoPlayerId;
                m_resource = resource;
                player.Open(resource);
                player.Loop(m_loop);
                // GetDimension fills width and height from the opened clip; zero or negative in
                // either ends Open with 1 and no callback.
                player.GetDimension(ref m_videoWidth, ref m_videoHeight);
                if ((m_videoWidth > 0) && (m_videoHeight > 0))
                {
                    // Texture and buffer are kept from an earlier open of the same size; a clip of
                    // another size gets new ones matching its dimensions.
                    if (m_movieTexture == null || m_movieTexture.width != m_videoWidth || m_movieTexture.height != m_videoHeight)
                    {
                        if (m_movieTexture != null)
                            UnityEngine.Object.Destroy(m_movieTexture);
                        m_movieTexture = new Texture2D(m_videoWidth, m_videoHeight, TextureFormat.ARGB32, false);
                    }
                    // Example: a 1280x720 clip needs 921,600 Color32 entries; the buffer is
                    // reallocated only when that count changes.
                    if (m_frameData == null || m_frameData.Length != m_videoWidth * m_videoHeight)
                        m_frameData = new Color32[m_videoWidth * m_videoHeight];
                    m_movieTexture.hideFlags = HideFlags.HideAndDontSave;
                    m_movieTexture.filterMode = FilterMode.Bilinear;
                    m_movieTexture.wrapMode = TextureWrapMode.Clamp;
                    m_movieTexture.anisoLevel = 1;
                    // New and reused buffers alike are cleared to opaque black and uploaded, so
                    // the texture shows black, not the previous clip, before frames arrive.
                    Color32 color = new Color32(0, 0, 0, 0xff);
                    for (int i = 0; i < m_frameData.Length; i++)
                        m_frameData[i] = color;
                    m_movieTexture.SetPixels32(m_frameData);
                    m_movieTexture.Apply();
                    prepareTexture(m_movieTexture);
                    // Scale (-1,-1) with offset (1,1) maps each coordinate u to 1 - u, flipping
                    // both axes; for example u = 0.25 samples at 0.75.
                    m_videoPlayer.PlayMaterial.SetTextureScale("_MainTex", new Vector2(-1f, -1f));
                    m_videoPlayer.PlayMaterial.SetTextureOffset("_MainTex", new Vector2(1f, 1f));
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int Close()
    {
        int result;
        if (player != null)
        {
            player.Close();
            m_videoWidth = 0;
            m_videoHeight = 0;
            // Clearing m_resource and the dimensions makes the next Open take the full path even
            // for the same clip.
            m_resource = null;
            if (m_movieTexture != null)
                UnityEngine.Object.Destroy(m_movieTexture);
            m_movieTexture = null;
            m_frameData = null;
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int UpdateTexture(Texture2D texture)
    {
        int result;
        if (player != null)
        {
            // A negative GetFrame result means no frame was copied, so the texture keeps its last
            // contents; only m_movieTexture is written, never the texture argument.
            if (player.GetFrame(m_frameData) >= 0)
            {
                if (m_movieTexture != null)
                {
                    m_movieTexture.SetPixels32(m_frameData);
                    m_movieTexture.Apply();
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                result = 1;
            }
        }
        else
        {
            result = 1;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getDuration()
    {
        int result;
        if (player != null)
        {
            result = player.GetDuration();
        }
        else
        {
            result = 0;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int getCurrentPosition()
    {
        int result;
        if (player != null)
        {
            result = player.GetCurrentPosition();
        }
        else
        {
            result = 0;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void seekTo(int msec)
    {
        if (player != null)
        {
            // The position goes to the player unchanged in milliseconds.
            player.SetPosition(msec);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPrepared(int msg)
    {
    }
}
