/*
 * Wraps a native video player library behind one eagerly created manager. Native players are
 * created and released by id, and the native environment is set up lazily before the first
 * creation. Separately, the manager hands out random ids to callers sharing a single DSVideoPlayer
 * object and tracks them in a list. When the last tracked id is released, that shared player is
 * dropped. One static lock object guards every native create and release call and every change to
 * the id list or the shared player, and the finalizer tears down the native environment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZALRAVIK.SDK.Util
{
    public sealed class ZalraVikVpManager
    {
        #region "ZalraVikVideoPlayerLib Imports"

        /// <summary>
        /// All imports bind to HiARDSVC with the cdecl convention. The I1 marshaling reads the
        /// native bool result as a single byte.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        private static extern bool InitEnviroment();

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        private static extern bool ReleaseEnviroment();

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int CreatePlayer();

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void ReleasePlayer(int playerId);

        /// <summary>
        /// The Unicode charset passes the file path to native code as UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HiARDSVC", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void OpenClip(int playerId, string szFile);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetDuration(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetCurrentPosition(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CloseClip(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void PlayClip(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void PauseClip(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void StopClip(int playerId);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetLoop(int playerId,bool loop);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetMute(int playerId,bool mute);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetPosition(int playerId,int pos);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetCurrentImage(int playerId,IntPtr pic);

        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetVideoWidthHeight(int playerId, ref int width, ref int height);

        /// <summary>
        /// The delegate is marshaled to a native function pointer for the player's prepared
        /// notification.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("HiARDSVC", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int SetPreparedNotifyCallBack(int playerId, MulticastDelegate callback);

        #endregion

        /// <summary>
        /// A static readonly field is created once when the type is first used, so no lock is
        /// needed to fetch the manager.
        /// </summary>
        private static readonly ZalraVikVpManager instance = new ZalraVikVpManager();
        public static ZalraVikVpManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        /// <summary>
        /// This one object guards every lock in the manager: native player creation and release,
        /// environment setup, the id list and the shared player.
        /// </summary>
        private static object syncRoot;

        static ZalraVikVpManager()
        {
            syncRoot = new object();
        }

        private bool inited;
        public bool Inited
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return inited; }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CreateDSVideoPlayer()
        {
            // The environment is initialised on first use. On failure inited stays false and -1 is
            // returned, so the next call tries again.
            if (!inited)
            {
                inited = InitVideoPlayer();

                if(!inited)
                {
                    return -1;
                }
            }

            int playerId = -1;

            lock (syncRoot)
            {
                // The native id is returned as-is, so any error value it uses reaches the caller
                // unchanged.
                playerId = CreatePlayer();
            }

            return playerId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseDSVideoPlayer(int playerId)
        {
            lock (syncRoot)
            {
                // Release takes the same lock as creation, so the two native calls never overlap.
                ReleasePlayer(playerId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~ZalraVikVpManager()
        {
            // Finalization drops the shared player first, then releases the native environment,
            // and finally marks the manager as no longer set up.
            if(videoInstance != null)
                ReleaseSingleDSVideoPlayer();
            ReleaseEnviroment();
            inited = false;
        }

        private DSVideoPlayer videoInstance;

        /// <summary>
        /// Holds the random ids handed out to users of the shared player; these are not native
        /// player ids from CreatePlayer.
        /// </summary>
        private List<int> dsVideoPlayerList = new List<int>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CreateVideoPlayerID()
        {
            int retNum = -1;

            lock (syncRoot)
            {
                do
                {
                    // Unity's integer Range excludes its maximum, so ids fall in 0 to int.MaxValue
                    // - 1. The loop redraws until it finds an id not already in the list.
                    retNum = UnityEngine.Random.Range(0, int.MaxValue);
                }
                while (dsVideoPlayerList.Contains(retNum));

                dsVideoPlayerList.Add(retNum);
            }

            return retNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DSVideoPlayer CreateSingleDSVideoPlayer()
        {
            // An existing player is returned without locking; only the creation itself happens
            // under the lock.
            if (videoInstance != null)
                return videoInstance;

            lock (syncRoot)
            {
                videoInstance = new DSVideoPlayer();
            }

            return videoInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseVideoPlayerID(int id)
        {
            lock (syncRoot)
            {
                if(dsVideoPlayerList.Contains(id))
                {
                    dsVideoPlayerList.Remove(id);
                }
                // Releasing the last id empties the list and drops the shared player. For example,
                // with ids 5 and 9 out, releasing 5 leaves one, and releasing 9 clears the player.
                // An unknown id released while the list is empty also clears it, and the nested
                // lock inside is re-entered by the same thread.
                if (dsVideoPlayerList.Count <= 0)
                {
                    ReleaseSingleDSVideoPlayer();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitVideoPlayer()
        {
            // If the flag is already set, this returns true without calling into native code
            // again.
            if (!inited)
            {
                lock (syncRoot)
                {
                    inited = InitEnviroment();
                }
                return inited;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseSingleDSVideoPlayer()
        {
            lock (syncRoot)
            {
                if (videoInstance != null)
                {
                    // Dropping the reference, emptying the id list and forcing a collection lets
                    // the old DSVideoPlayer object be reclaimed, and the next
                    // CreateSingleDSVideoPlayer call builds a new one.
                    videoInstance = null;

                    dsVideoPlayerList.Clear();
                    GC.Collect();
                }
            }
        }
    }
}
