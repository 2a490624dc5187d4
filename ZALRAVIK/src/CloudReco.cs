/*
 * Sends a camera frame to a cloud recognition service every few frames, then fetches the matched
 * target's key package (.db) and a per-platform asset bundle, unzipping each under the cloud
 * resource folder. update throttles and calls cloudRequest, which captures the frame through the
 * native plugin and queues a POST. onRecognizeComplete parses the reply and calls downLoadResult,
 * or skips it when the target's .db is already on disk. ResultDownload's callback then chains to
 * downLoadUnityPackage, which ends in UnityPackageDownload's callback. The shared state field
 * stays STATE_PROCESS through this chain, blocking new uploads until an early exit or callback
 * sets another value.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;
using Ripple.Operation;

public class CloudReco
{
	public ZalraVikEngine engine;
	/// <summary>
	/// Number of update calls to skip between uploads.
	/// </summary>
	private int MAX_LOCAL_NUM = 30;
	public int count=0;
	public enum CLOUD_STATE{STATE_NULL, STATE_PROCESS, STATE_SCUESS, STATE_FAILD};
	/// <summary>
	/// Written by update, cloudRequest, downLoadResult, downLoadUnityPackage and the completion
	/// callbacks. Only STATE_PROCESS is checked here, so any other value lets update resume
	/// counting.
	/// </summary>
	public CLOUD_STATE state= CLOUD_STATE.STATE_NULL;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public CloudReco(ZalraVikEngine engine){
		this.engine = engine;
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void update(Texture2D cameraColorCloud){
		if(state==CLOUD_STATE.STATE_PROCESS){
			return;
		}
		// Throttles uploads: a request fires on the call where count passes MAX_LOCAL_NUM, so at
		// 30 every 31st eligible call sends one.
		count++;
		if(count>MAX_LOCAL_NUM){
			// Set before sending so later calls are ignored. Every failure of the request chain
			// sets it to STATE_FAILD so polling resumes.
			state=CLOUD_STATE.STATE_PROCESS;
			count=0;
			cloudRequest(cameraColorCloud);
		}
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void cloudRequest(Texture2D cameraColorCloud){
		// Each early exit in this method resets state to STATE_NULL instead of STATE_FAILD, so the
		// next throttled update can retry.
		if(cameraColorCloud==null){
			LogUtil.Log("cameraColorCloud = null");
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		byte[] imgData =getData(cameraColorCloud);
		if(imgData==null){
			LogUtil.Log("imgData = null");
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		if(Application.internetReachability == NetworkReachability.NotReachable
		   || string.IsNullOrEmpty(OauthResult.getToken())){

			LogUtil.Log("Application.internetReachability == NetworkReachability.NotReachable) || string.IsNullOrEmpty(OauthResult.getToken()");
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		// Frames whose native feature count is below 50 are never uploaded.
		if(!getFeatures()){
			LogUtil.Log("Features number less");
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		string recoUrl=OauthResult.getRecognizeUrl();
		if(string.IsNullOrEmpty(recoUrl)){
			LogUtil.Log("string.IsNullOrEmpty(recoUrl)");
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		// The shared public fields are extended with the captured image as a multipart file part
		// and the current token.
		Hashtable fields = Oauth.getPublicTable();
		fields.Add("image", new Ripple.Operation.Request.Data(imgData, "image.jpg", "image/jpg"));
		var token = OauthResult.getToken();	
		fields.Add("token", token); 
		
		Ripple.Operation.Request request = new Ripple.Operation.Request(recoUrl, fields, true, "POST");
		request.Timeout=new TimeSpan(0,0,60);
		// The queue calls onRecognizeComplete when the request finishes, whether it succeeded or
		// failed, and it checks request.error itself.
		request.OnComplete.Add(onRecognizeComplete);
		Ripple.Operation.Single<Ripple.Operation.Queue>.instance ().Add (request, false);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private byte[] getData(Texture2D cameraColorCloud){
		Color32[] pixels = null;
		byte[] image = null;
		byte[] imgData =null;
		int status = -1;
		int length = 0;
		int size;
		// The shorter side goes to the plugin as size, e.g. a 640x480 texture gives 480.
		if(cameraColorCloud.width>cameraColorCloud.height){
			size=cameraColorCloud.height;
		}else{
			size=cameraColorCloud.width;
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS the plugin fills a raw byte buffer sized width*height*4 and returns through
			// length how many bytes it wrote. Only that prefix is copied out below.
			imgData = new byte[cameraColorCloud.width * cameraColorCloud.height * 4];
			status = ZalraVikPlugin.zalravikUpdateSmallFrame32_iOS(size, imgData, out length);
		}
		else
		{
			// Elsewhere the plugin fills a Color32 array, which is written back into the texture,
			// mirrored by MirPic and encoded as JPEG at quality 80.
			pixels = new Color32[cameraColorCloud.width * cameraColorCloud.height];
			status = ZalraVikPlugin.zalravikUpdateSmallFrame32(size, pixels);
		}
		
		// A nonzero plugin status yields null, which cloudRequest treats as no image.
		if(status!=0){
			return null;
		}
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			image = new byte[length];
			for (int i = 0; i < length; i++) { 
				image[i] = imgData[i];   
			}
		}
		else
		{
			cameraColorCloud.SetPixels32(pixels);
			cameraColorCloud.Apply(false);
			image = ZalraVikUtils.MirPic(cameraColorCloud).EncodeToJPG(80);
		}
		return image;
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool getFeatures(){
		int tracknum;
		// The feature count of the current image comes back through the out parameter; 49 fails
		// the check and 50 passes.
		ZalraVikPlugin.zalravikGetFeaturesNumOfImage(out tracknum);
		
		LogUtil.Log("KeyNum: "+tracknum);
		return tracknum>=50;
	}
	
	/// <summary>
	/// Carries targetID, sourceId and the owning CloudReco into the asset-bundle download callback,
	/// which has no other access to them.
	/// </summary>
	private sealed class UnityPackageDownload {
		public string targetID;
		public string sourceId;
		public CloudReco reco;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void onComplete(Ripple.Operation.Entry entry) {
			Ripple.Operation.Request request = (Ripple.Operation.Request) entry;
			if (request.error != null) {
				LogUtil.Log("downLoadUnityPackage error: "+request.error);
				this.reco.state=CLOUD_STATE.STATE_FAILD;
				return;
			}
			string downloadPath = System.IO.Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "AssetBundles");
			// The target ID comes from the server reply, so both derived file names must resolve
			// inside AssetBundles; an ID like "../x" is rejected and the temporary response file
			// is deleted.
			if (!isInsideFolder(downloadPath, targetID+".zip") || !isInsideFolder(downloadPath, targetID+".unity3d")) {
				File.Delete(request.responseFile);
				LogUtil.Log("downLoadUnityPackage invalid target id: "+targetID);
				this.reco.state=CLOUD_STATE.STATE_FAILD;
				return;
			}
			if (!Directory.Exists(downloadPath)){
				Directory.CreateDirectory(downloadPath);
			}
			// The response is copied to targetID.zip, and the temp file is removed. The zip is
			// extracted to targetID.unity3d and then deleted, leaving only the bundle.
			ZalraVikFileUtil.saveByte(File.ReadAllBytes(request.responseFile),System.IO.Path.Combine(downloadPath, targetID+".zip"));
			File.Delete(request.responseFile);
			ZalraVikFileUtil.DecompressFile(System.IO.Path.Combine(downloadPath, targetID+".zip"), System.IO.Path.Combine(downloadPath, targetID+".unity3d"));
			ZalraVikFileUtil.deleteFile(System.IO.Path.Combine(downloadPath, targetID+".zip"));
			// Records the targetID/sourceId pair, which downLoadUnityPackage passes to
			// needUpdateU3D on later recognitions.
			ZalraVikUtils.updateU3DList(targetID, sourceId);
			if (this.reco.engine != null) {
				this.reco.engine.OnCloudSuccess(targetID);
				this.reco.engine.SendMessage ("DownLoadAssetsComplete", null, SendMessageOptions.DontRequireReceiver);
			}
			LogUtil.Log("downLoadUnityPackage success");
			this.reco.state=CLOUD_STATE.STATE_SCUESS;
		}
	}

	private static bool isInsideFolder(string folder, string fileName) {
		// Trailing separators are trimmed and exactly one is appended, so a sibling like
		// "AssetBundles2" does not pass a prefix match against "AssetBundles". For folder
		// /a/AssetBundles and "../x.zip", the full path /a/x.zip does not start with
		// /a/AssetBundles/, so the result is false.
		string basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
		string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, fileName));
		return fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}

	/// <summary>
	/// Holds the recognition JSON so that, once the key package is saved, the callback can continue
	/// with downLoadUnityPackage on the same reply.
	/// </summary>
	private sealed class ResultDownload {
		public string targetID;
		public LitJson.JSONNode cloud;
		public CloudReco reco;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void onComplete(Ripple.Operation.Entry entry) {
			Ripple.Operation.Request request = (Ripple.Operation.Request)entry;
			if (request.error != null) {
				LogUtil.Log("getKey Error: "+request.error);
				this.reco.state=CLOUD_STATE.STATE_FAILD;
				return;
			}
			string path = System.IO.Path.Combine(ZalraVikFileUtil.getCloudResourcePath(), "ZalraVikCloud");
			if (!isInsideFolder(path, this.targetID+".zip") || !isInsideFolder(path, this.targetID+".db")) {
				File.Delete(request.responseFile);
				LogUtil.Log("getKey invalid target id: "+this.targetID);
				this.reco.state=CLOUD_STATE.STATE_FAILD;
				return;
			}
			if (!Directory.Exists(path)){
				Directory.CreateDirectory(path);
			}
			ZalraVikFileUtil.saveByte(File.ReadAllBytes(request.responseFile),System.IO.Path.Combine(path, this.targetID+".zip"));
			File.Delete(request.responseFile);
			ZalraVikFileUtil.DecompressFile(System.IO.Path.Combine(path, this.targetID+".zip"), System.IO.Path.Combine(path, this.targetID+".db"));
			ZalraVikFileUtil.deleteFile(System.IO.Path.Combine(path, this.targetID+".zip"));
			// state is left unchanged here; it stays STATE_PROCESS until the bundle step sets
			// success or failure.
			this.reco.downLoadUnityPackage(this.cloud);
			LogUtil.Log("getKey success");
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void downLoadUnityPackage(JSONNode cloud){
		UnityPackageDownload download = new UnityPackageDownload();
		download.reco = this;
		// Only the first recognized instance is used.
		JSONArray resources = cloud ["instances"].AsArray [0] ["resources"].AsArray;
		string url="";
		download.sourceId="";
		download.targetID = cloud ["instances"].AsArray [0] ["material"] ["target_id"].ToString();
		string resource_type;
		// Takes the first resource whose resource_type equals the platform name. If none matches,
		// url and sourceId stay empty.
		for(int i=0;i<resources.Count;i++){
			resource_type=resources[i]["resource_type"].ToString();
			if(ZalraVikFileUtil.getPlatformName().Equals(resource_type)){
				url=resources[i]["resource_data"]["content"].ToString();
				download.sourceId=resources[i]["id"].ToString();
				break;
			}
		}
		// Checked before the url, so a target whose bundle is already current succeeds without a
		// download even when no resource matches this platform.
		bool isNeedUpdate=ZalraVikUtils.needUpdateU3D(download.targetID, download.sourceId);
		if(!isNeedUpdate){
			if(engine != null){
				engine.OnCloudSuccess(download.targetID);
			}
			state=CLOUD_STATE.STATE_SCUESS;
			return;
		}
		if(string.IsNullOrEmpty(url)){
			state=CLOUD_STATE.STATE_FAILD;
			return;
		}
		if(engine != null){
			engine.SendMessage ("DownLoadAssetsStart", null, SendMessageOptions.DontRequireReceiver);
		}
		Hashtable fields = null;
		Ripple.Operation.Request request = new Ripple.Operation.Request(url, fields);
		// Bundle downloads get five minutes, against 60 seconds for the recognition and key
		// requests.
		request.Timeout=new TimeSpan(0,0,300);
		request.OnComplete.Add(download.onComplete);
		request.OnProgress.Add(onDownloadProgress);
		Ripple.Operation.Single<Ripple.Operation.Queue>.instance ().Add (request, false);
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void downLoadResult(JSONNode cloud){
		ResultDownload download = new ResultDownload();
		download.reco = this;
		download.cloud=cloud;
		download.targetID = download.cloud ["instances"].AsArray [0] ["material"] ["target_id"].ToString();
		string token=OauthResult.getToken();
		// A missing token or key URL ends the chain with STATE_NULL rather than STATE_FAILD.
		if(string.IsNullOrEmpty(token)){
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		string url=OauthResult.getKeyUrl();
		
		if(string.IsNullOrEmpty(url)){
			state=CLOUD_STATE.STATE_NULL;
			return;
		}
		Hashtable fields = Oauth.getPublicTable();
		// Asks the key service for the target's files as one package, which ResultDownload saves
		// as a zip and extracts to targetID.db.
		fields.Add("type", "files"); 
		fields.Add("files", download.targetID);
		fields.Add("retType", "package"); 
		fields.Add("token", token); 
		Ripple.Operation.Request request = new Ripple.Operation.Request(url, fields, true, "POST");
		request.Timeout=new TimeSpan(0,0,60);
		request.OnComplete.Add(download.onComplete);
		Ripple.Operation.Single<Ripple.Operation.Queue>.instance ().Add (request, false);
	}
	
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void onRecognizeComplete(Ripple.Operation.Entry entry) { 
		Ripple.Operation.Request request = (Ripple.Operation.Request) entry;
		if (request.error != null) {
			LogUtil.Log("cloudReco: "+request.error);
			state=CLOUD_STATE.STATE_FAILD; 
			return;
		}
		string json = File.ReadAllText (request.responseFile);
		if (string.IsNullOrEmpty(json)) {
			state=CLOUD_STATE.STATE_FAILD;
			return;
		}
		JSONNode cloud = JSON.Parse(json);
		// Success is decided only by retCode being the string "0"; any other value logs the
		// reply's comment and sets STATE_FAILD.
		string retCode = cloud ["retCode"].ToString();
		if (retCode != null && "0".Equals(retCode)) {
			
			string recoId = cloud ["instances"].AsArray [0] ["material"] ["target_id"].ToString ();
			string cloudPath = System.IO.Path.Combine (ZalraVikFileUtil.getCloudResourcePath (), "ZalraVikCloud");
			// An existing targetID.db under ZalraVikCloud means the key package is already local,
			// so the key request is skipped.
			bool isExitDb = System.IO.File.Exists (System.IO.Path.Combine (cloudPath, recoId + ".db"));		
			if (isExitDb) {
				downLoadUnityPackage (cloud);
			} else {
				downLoadResult(cloud);
			}
			LogUtil.Log("cloud success");  
		} else {
			LogUtil.Log("cloud failed: "+cloud ["comment"].ToString());
			state=CLOUD_STATE.STATE_FAILD;
		}
		// Reached after both the success and the failure branch, so every parsed reply is logged
		// in full.
		LogUtil.Log("cloudReco: "+json);
	}
	//下载进度
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void onDownloadProgress(Ripple.Operation.Entry entry, float p) {
		// Forwards the request's progress value to the engine. DontRequireReceiver avoids an error
		// when no handler exists.
		if (engine != null) {
			engine.SendMessage ("DownLoadAssetsProgress", p, SendMessageOptions.DontRequireReceiver);
		}
	} 
}
