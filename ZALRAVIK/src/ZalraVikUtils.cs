/*
 * Provides a millisecond timestamp, an authorization POST, a crash-log upload, local JSON index
 * files and a horizontal texture mirror for a Unity app. Both requests are queued on a shared
 * request queue, and their results arrive later in completion callbacks. The authorization
 * callback stores the server response through OauthResult, and the crash upload reads its token
 * and URL from OauthResult. Each index file holds a "hiarlist" array of key/value objects:
 * updateList writes an entry, and needUpdate compares a caller's value with the stored one to
 * decide whether a download is needed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.IO;
using UnityEngine;
using Ripple.Operation;
using LitJson;

public class ZalraVikUtils
{
	/// <summary>
	/// 时间戳:获取当前时间毫秒数
	/// </summary>
	/// <returns>The time stamp.</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static long GetTimeStamp()
	{
		// Elapsed time since the Unix epoch, measured in UTC so the local time zone does not shift
		// the result.
		TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		// TotalMilliseconds is a double, and Convert.ToInt64 rounds it to the nearest whole number
		// instead of truncating it.
		return Convert.ToInt64(ts.TotalMilliseconds);
	}

	/// <summary>
	/// 鉴权
	/// </summary>
	/// <param name="actionSuccess">成功回调</param>
	/// <param name="actionFail">失败回调</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void authRequest(Action actionSuccess, Action<string> actionFail)
	{
        Request request = new Request(Oauth.oauthUrl,
			Oauth.getAuthTable(),
            true,
            "POST");

		// The request times out after thirty seconds.
		request.Timeout = new TimeSpan (0,0,30);

        // Runs when the queued request finishes; on a request error it only logs, so neither
        // actionSuccess nor actionFail is called.
        request.OnComplete.Add(delegate (Entry entry)
		{
			Request request1 = (Request)entry;
			bool error = request1.error != null;
            if (!error)
            {
				// The response body comes back in a file, which is read and then deleted.
				string text = File.ReadAllText (request1.responseFile);
				File.Delete(request1.responseFile);
				JSONNode node = JSON.Parse(text);
				string retCode = node ["retCode"].ToString();
                // Any retCode other than "0" is a failure, and the server's "comment" goes to
                // actionFail, or is dropped if actionFail is null. A null retCode counts as
                // success.
                if (null != retCode && !"0".Equals(retCode))
                {
					if(null != actionFail){
						string message = node ["comment"].ToString();
						actionFail(message);
                    }
                }
                else
                {
					// The raw response is stored before actionSuccess runs, so code in that
					// callback can already read the result.
					OauthResult.setResult (text);
					actionSuccess ();
                }
				LogUtil.Log ("Request success");
			}
            else
                LogUtil.Log(string.Concat((object) "Request error :", (object) request1.error));
		});

        // Enqueuing starts the request, and the method returns before the request completes.
        Single<Ripple.Operation.Queue>.instance().Add((Entry) request, false);
	}

	/// <summary>
	/// 上传日志
	/// </summary>
	/// <param name="crashFile">崩溃日志文件</param>
	/// <param name="AppKey">App key.</param>
	/// <param name="Secret">Secret.</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void uploadCrashLog(string crashFile, string AppKey, string Secret)
	{
        string crashInfo = File.ReadAllText(crashFile);
		LogUtil.Log ("crashInfo: " + crashInfo);
		// The token and crash URL are read from OauthResult, which the authorization callback
		// fills through setResult.
		string token = OauthResult.getToken();	
		string url = OauthResult.getCrashUrl ();
		Request request = new Request(url,
			Oauth.getCrashLogTable(AppKey,Secret,token,crashInfo),
            true,
            "POST");

		// The outcome is only logged and is not reported back to the caller.
		request.OnComplete.Add(delegate(Entry entry){
			Request request1 = (Request)entry;
			if (request1.error == null){	
				string text = File.ReadAllText (request1.responseFile);
				LogUtil.Log ("uploadCrashLog: " + text);
			}
			else
				LogUtil.Log("uploadCrashLog: " + request1.error);
		});

		Single<Ripple.Operation.Queue>.instance().Add(request, false);
	}

	/// <summary>
	/// 检查是否有需要下载的3d素材
	/// </summary>
	/// <returns>返回true：需要下载：false：不需要下载</returns>
	/// <param name="targetId">查找的targetId</param>
	/// <param name="sourceId">查找的sourceId</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool needUpdateU3D(string targetId,string sourceId){
		// Uses the same directory and file as updateU3DList, so the two must stay in step.
		return needUpdate (targetId, sourceId, 
			Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "AssetBundles"), 
			"unity3dlist.txt");
	}

	/// <summary>
	/// 检查是否有该videoUrl的下载路径
	/// </summary>
	/// <returns><c>true</c>, if update video was needed, <c>false</c> otherwise.</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool needUpdateVideo(string targetId, string videoUrl){
		// Uses the same directory and file as updateVideoList.
		return needUpdate (targetId, videoUrl, 
			Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "Video"), 
			"videolist.txt");
	}

	/// <summary>
	/// 检查listFile文件中是否存在key,对应的value是否与传进来的value相等
	/// </summary>
	/// <returns>如果key对应的value与value相等时则不需要下载,反之则需要下载.</returns>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool needUpdate(string key,string value,string directory,string fileName){
		bool needUpdate = true;
		JSONNode node ;
		JSONArray array ;
		string nKey = "";
		string nValue = "";
		// A missing directory or index file means nothing is recorded yet, so a download is
		// needed.
		if (!Directory.Exists (directory)) {
			return true;
		}
		if (File.Exists (Path.Combine (directory, fileName))) {
			node = JSONNode.LoadFromFile(Path.Combine (directory, fileName));
			array = node ["hiarlist"].AsArray;
			foreach (JSONNode _node in array) {
				nKey = (string)_node ["key"];
				if (nKey.Equals (key)) {
					nValue = (string)_node ["value"];
					// Example: with stored value "v1", passing "v2" gives true and passing "v1"
					// gives false. An empty stored value gives false. If no key matches,
					// needUpdate stays true.
					needUpdate = !string.IsNullOrEmpty (nValue) && !nValue.Equals (value);
					if (!needUpdate) {
						LogUtil.Log ("-----nTargetId----" + nKey + "-----nSourceId----" + nValue);
					}
					// Only the first entry with a matching key is checked.
					break;
				}
			}
		} else {
			needUpdate = true;
		}
		return needUpdate;
	}

	/// <summary>
	/// 保存视频地址索引
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool updateVideoList(string targetId, string videoUrl){
		return updateList (targetId, videoUrl, 
			Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "Video"),
			"videolist.txt");
	}
	
	/// <summary>
	/// 保存3d下载地址索引
	/// </summary>
	/// <returns><c>true</c>, if update U3 d list was needed, <c>false</c> otherwise.</returns>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool updateU3DList(string targetId, string sourceId){
		return updateList (targetId, sourceId, 
			Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "AssetBundles"), 
			"unity3dlist.txt");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool updateList(string key,string value,string directory,string fileName){
		bool updateSuccess = false;
		JSONNode node ;
		JSONArray array ;
		if (!Directory.Exists (directory)) {
			// The directory is created so that SaveToFile has a folder to write into.
			Directory.CreateDirectory (directory);
		}
		if (File.Exists (Path.Combine (directory, fileName))) {
			node = JSONNode.LoadFromFile(Path.Combine (directory, fileName));
			array = node["hiarlist"].AsArray;
			string nKey;
			foreach(JSONNode _node in array){
				nKey = (string)_node ["key"];
				if (nKey.Equals (key)) {
					// At most one entry with this key is removed, and break leaves the loop right
					// after the array changes.
					array.Remove (_node);
					break;
				}
			}
			// The new pair goes to the end of the list, so an updated key moves to the end.
			JSONNode nNode = JSON.Parse ("{\"key\":\"" + key + "\", \"value\":\"" + value + "\"}");
			array.Add (nNode);
			LogUtil.Log (node.ToString());
			node.SaveToFile(Path.Combine (directory, fileName));
			updateSuccess = true;
		} else {
			// With no file yet, the list starts as an empty hiarlist.
			node = JSON.Parse("{\"hiarlist\":[]}");
			array = node["hiarlist"].AsArray;
			JSONNode nNode = JSON.Parse("{\"key\":\"" + key + "\", \"value\":\"" + value + "\"}");
			array.Add (nNode);
			LogUtil.Log (node.ToString());
			node.SaveToFile(Path.Combine (directory, fileName));
			updateSuccess = true;
		}

		// Every branch that returns sets true, while file or parse errors propagate as exceptions.
		return updateSuccess;
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static Texture2D MirPic(Texture2D resource) {
		int w = resource.width;
		int h = resource.height;
		Texture2D mirrored = new Texture2D(w,h);
		for(int i = 0;i < w; i++){
			// Column i takes source column w-i-1. For example, with w=4, columns 0,1,2,3 take
			// source columns 3,2,1,0.
			mirrored.SetPixels(i,0,1,h,resource.GetPixels(w-i-1,0,1,h));
		}
		// Apply uploads the changes from SetPixels; without it the texture would not show the
		// mirrored pixels when rendered.
		mirrored.Apply ();
		return mirrored;
	}
}
