/*
 * Picks the BaseVideoPlayer subclass for the running Unity platform and wraps the given
 * VideoPlayer in it. Android, Windows player and editor, iPhone, and macOS player and editor each
 * get their own class.
 */
using System.Runtime.CompilerServices;

public class VideoPlayerFactory
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static BaseVideoPlayer create(VideoPlayer player)
    {
        BaseVideoPlayer baseVideoPlayer = null;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            baseVideoPlayer = new VideoPlayerForAndroid(player);
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
        {
            baseVideoPlayer = new VideoPlayerForWindows(player);
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            baseVideoPlayer = new VideoPlayerForiOS(player);
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
        {
            baseVideoPlayer = new VideoPlayerForMac(player);
        }
        // On any other platform no branch matches, so null is returned.
        return baseVideoPlayer;
    }
}
