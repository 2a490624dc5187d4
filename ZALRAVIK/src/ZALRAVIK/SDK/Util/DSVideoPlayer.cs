/*
 * Wraps one native video player, created with each instance and released by its finalizer, and
 * forwards every playback, query and callback call to static ZalraVikVpManager functions keyed by
 * that player's ID. GetFrame pins a caller-supplied Color32 buffer so the native side can write a
 * frame straight into managed memory.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq.Expressions;

namespace ZALRAVIK.SDK.Util
{
    public class DSVideoPlayer
    {
        /// <summary>
        /// The initializer runs at construction, so each DSVideoPlayer gets its own native player,
        /// and this ID is passed to every later call.
        /// </summary>
        private int nativeID = ZalraVikVpManager.Instance.CreateDSVideoPlayer();
        private int currentID;        
        public int CurrentID {
            get {
                return currentID;
            }
            set {
                currentID = value;
            }
        }

        /// <summary>
        /// Finalizers run on the GC's schedule, so the native player stays alive until this object
        /// is collected; Close only closes the clip, not the player.
        /// </summary>
        ~DSVideoPlayer()
        {            
            ZalraVikVpManager.Instance.CloseDSVideoPlayer(nativeID);
            Debug.Log("DSVideoPlayer " + nativeID.ToString() + " Released...");
        }

        // 打开一段视频
        public void Open(String video) 
        {
            ZalraVikVpManager.OpenClip(nativeID, video);
        }

        // 关闭已打开的视频
        public void Close() 
        {
            ZalraVikVpManager.CloseClip(nativeID);
        }

        // 开始播放
        public void Play() 
        {
            ZalraVikVpManager.PlayClip(nativeID);
        }

        // 暂停播放中的视频
        public void Pause() 
        {
            ZalraVikVpManager.PauseClip(nativeID);
        }

        // 停止播放中的视频
        public void Stop() 
        {
            ZalraVikVpManager.StopClip(nativeID);
        }

        // 播放完成,是否重新从视频开始播放
        public void Loop(bool loop) 
        {
            ZalraVikVpManager.SetLoop(nativeID, loop);
        }

        // 是否播放声音
        public void Mute(bool mute) 
        {
            ZalraVikVpManager.SetMute(nativeID, mute);
        }
        // 获取视频帧数据：RGBA格式的视频宽*高*4字节的数组
        public int GetFrame(UnityEngine.Color32[] frame)
        {
            int nError = 0;
            IntPtr nativeColorArray = IntPtr.Zero;

            if (frame != null) {
                // Pinning stops the GC moving the array while native code writes through the raw
                // pointer; since Color32 is 4 bytes, a 1920x1080 frame needs 1920*1080 = 2,073,600
                // elements.
                GCHandle imageHandle = GCHandle.Alloc(frame, GCHandleType.Pinned);
                nativeColorArray = imageHandle.AddrOfPinnedObject();

                nError = ZalraVikVpManager.GetCurrentImage(nativeID, nativeColorArray);
                // The pin is released right after the call, so the native side cannot keep using
                // this pointer.
                imageHandle.Free();
            }
            else {
                // A null buffer returns -1 without any native call.
                nError = -1;
            }

            return nError;
        }

        // 获取视频宽高
        public int GetDimension(ref int width, ref int height)
        {
            return ZalraVikVpManager.GetVideoWidthHeight(nativeID, ref width, ref height);
        }

        // 获取视频总时长
        public int GetDuration()
        {
            return ZalraVikVpManager.GetDuration(nativeID);
        }

        // 获取当前视频播放进度
        public int GetCurrentPosition()
        {
            return ZalraVikVpManager.GetCurrentPosition(nativeID);
        }
        
        // 设置视频播放进度
        public void SetPosition(int pos)
        {
            ZalraVikVpManager.SetPosition(nativeID, pos);
        }

        // 设置视频播放准备就绪
        public int SetPreparedNotifyCallBack(MulticastDelegate callbcak)
        {
            return ZalraVikVpManager.SetPreparedNotifyCallBack(nativeID, callbcak);
        }
    }
}
