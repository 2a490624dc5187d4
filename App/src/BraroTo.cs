/*
 * Chooses between the AR scene and a downloadable asset bundle, using a parameter read through
 * UnitySendMessageToPhone. A cached bundle under persistentDataPath is loaded directly. Otherwise
 * it is downloaded, written to that cache and then loaded from it. Both coroutines share the www
 * field and raise a flag that Update polls to show progress before GameScene loads.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class BraroTo : MonoBehaviour
{
	/// <summary>
	/// Static, so it survives scene loads; only the first Start in the process runs mode selection.
	/// </summary>
	public static bool First=true;
	public Text progress;
	private string pathName;
	WWW www;
	private bool netLoad, localLoad;
	private string fileName;

	void Start ()
	{
		progress.text = "正在加载...";
		if(First){
			Debug.LogError("----------------------第一次执行");
			First=false;
			StartSelectMode(UnitySendMessageToPhone.GetParameter("unityPlay"));
		}
	}
	
	public void StartSelectMode (string param)
	{
		// A null, empty or "0" parameter means no bundle was requested.
		if (param == null||param==string.Empty||param=="0") {
			Debug.Log ("----------------------进入扫一扫：" + param);
			Application.LoadLevelAsync("ARScene");
		} else {
			// The cache key is the last path segment, e.g. "a/b/game.bundle" gives "game.bundle",
			// so URLs ending in the same name share one cached file.
			fileName = System.IO.Path.GetFileName(param);
			pathName= Application.persistentDataPath + "/" + fileName;
			Debug.Log("----------------------进入玩一玩：" + param+"文件名："+fileName);
			if (File.Exists (pathName)) {
				Debug.Log("本地下载");
				StartCoroutine (LoadBundleFromLocal (pathName));
			} 
			else {
				Debug.Log("网络下载");
				StartCoroutine (loadBundleFormNetwork (param));
			}
		}
	}
	
	void Update ()
	{
		ShowProgress (ref netLoad, www, "正在下载：");
		ShowProgress (ref localLoad, www, "正在加载：");
	}
	
	/// <summary>
	/// ref lets this clear the caller's flag once the request is done, stopping further updates;
	/// progress 0.37 shows as 37%.
	/// </summary>
	void ShowProgress (ref bool loading, WWW bundle, string tip)
	{
		if (loading) {
			if (!bundle.isDone) {
				progress.text = tip + (int)(bundle.progress * 100) + "%...";
			} else {
				progress.text = "精彩马上开始...";
				loading = false;
			}
		}
	}
	
	IEnumerator LoadBundleFromLocal (string path)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			path = "file://" + path;
		}      
		else if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			path = "file://" + System.IO.Path.Combine (Application.persistentDataPath, fileName) ;
		}
		localLoad = true;
		using (www = new WWW (path)) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			Debug.LogError("---下载完毕~");
			Application.LoadLevel("GameScene");
		}
	}
	//加载网络Bundle
	IEnumerator loadBundleFormNetwork (string url)
	{
		netLoad = true;
		using (www = new WWW(url)) {
			yield return www;
			if (www.error == null) {
				if (!File.Exists(pathName)) {
					File.WriteAllBytes (pathName,www.bytes);
					
					FileStream fs = new FileStream (pathName, FileMode.Create);
					fs.Write (www.bytes, 0, www.bytes.Length);
					fs.Flush ();
					fs.Close ();
					
					Debug.LogError("----成功加载，写入文件路径："+pathName);
					StartCoroutine (LoadBundleFromLocal(pathName));
				} else {
					Debug.LogError("----写入文件失败");
				}
			} else {
				// Clearing the flag keeps Update from overwriting the error text on later frames.
				netLoad = false;
				progress.text = "下载失败：" + www.error;
			}
		}
	}
}
