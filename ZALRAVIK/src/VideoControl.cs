/*
 * Keeps one shared, lock-guarded list of VideoPlayer objects with the newest at index 0, and
 * remembers the last one removed. When a player is removed, the new front player gets FixPlayer
 * unless the removed one was in an error state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class VideoControl
{
    /// <summary>
    /// Newest first; every access locks on this list.
    /// </summary>
    private List<VideoPlayer> videoplayerList = new List<VideoPlayer>();

    private static VideoControl instance = null;//单例  
    private VideoPlayer lastPlayer;

    public static VideoControl getInstance()
    {
        if (instance == null)//声明单例  
        {
            instance = new VideoControl();
        }
        return instance;
    }

    public int getVideoListCount()
    {
        lock (videoplayerList)
        {
            return videoplayerList.Count;
        }
    }

    public int getIndex(VideoPlayer player)
    {
        lock (videoplayerList)
        {
            return videoplayerList.IndexOf(player);
        }
    }

    public bool AddVideoPlayer(VideoPlayer player)
    {
        lock (videoplayerList)
        {
            bool res = true;

            if (!videoplayerList.Contains(player))
            {                
                videoplayerList.Insert(0, player);

                // The most recently removed player is still added, but reported with false; an
                // already-listed player returns true and nothing changes.
                if (lastPlayer != null && lastPlayer == player)
                {
                    res = false;
                }
            }
            return res;
        }

    }


    public void RemovePlayer(VideoPlayer player)
    {

        lock (videoplayerList)
        {
            if (videoplayerList.Contains(player))
            {
                lastPlayer = player;

                videoplayerList.Remove(player);

                // Example: removing A from [A, B] leaves [B], and B.FixPlayer runs if A was not in
                // error.
                if (videoplayerList.Count > 0)
                {
                    if (player.m_videoState != VideoPlayer.VideoState.error)
                    {
                        videoplayerList[0].FixPlayer();
                    }                    
                }
            }
        }
    }

    public void RemoveAllPlayer()
    {

        lock (videoplayerList)
        {
            videoplayerList.Clear();
        }
    }
}
