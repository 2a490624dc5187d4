/*
 * Sets up the AR scene's buttons once at Start. After that, every frame copies the static ARDatas
 * flags to the scan-ray object and to the engine's cloud-recognition switch. The photo button runs
 * getTexture2d. It hides the UIButton objects, captures the screen at the end of the frame as PNG
 * bytes, and appends the file name to test.txt. It then writes the image to persistent data, or to
 * a DCIM folder on Android. The album button reads the file last written there and posts it, with
 * a query string, to screenShotURL through UploadPNG.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ARUIManage : MonoBehaviour
{
	private ZalraVikEngine.DeviceDirection deviceDirection;

	public GameObject exitButton;

	public GameObject ZalraVikCamera;

	public GameObject photoAlbumButton;

	public GameObject photographButton;

	public GameObject ray;

	private ZalraVikEngine zalraVikEngineMonoBehaviour;

	private string destination;

	private string filename;

	public GameObject[] UIButton;

	private Texture2D photo;

	public GameObject Tools;

	public GameObject cameraDirectionButton;

	public GameObject resetButton;

	public GameObject takePhotoButton;

	private bool switchD = true;

	public string screenShotURL = "http://203.0.113.25:8081/service/app/userShow/saveUserShow.do";

	private void Start()
	{
		this.zalraVikEngineMonoBehaviour = this.ZalraVikCamera.transform.GetComponent<ZalraVikEngine>();
		ARDatas.isUseCloud = true;
		ARDatas.showRay = true;
		this.ARSceneButtonManage();
	}

	private void Update()
	{
		// Both values are read again each frame, so a change to the static flags takes effect on
		// the next frame.
		this.ray.SetActive(ARDatas.showRay);
		this.zalraVikEngineMonoBehaviour.useCloudRecognition = ARDatas.isUseCloud;
	}

	private void ARSceneButtonManage()
	{
		this.exitButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Debug.Log("Exit");
			UnitySendMessageToPhone.ShowWndTest(111);
		});
		this.cameraDirectionButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Debug.Log("切换前后摄像头");
			// switchD starts true, so the first press selects CAMERA_BACK and the next selects
			// CAMERA_FRONT, alternating after that.
			if (this.switchD)
			{
				this.deviceDirection = ZalraVikEngine.DeviceDirection.CAMERA_BACK;
			}
			else
			{
				this.deviceDirection = ZalraVikEngine.DeviceDirection.CAMERA_FRONT;
			}
			this.switchD = !this.switchD;
			this.ZalraVikCamera.GetComponent<ZalraVikEngine>().resetCameraDirection(this.deviceDirection);
			Debug.Log("前后摄像头:" + this.ZalraVikCamera.GetComponent<ZalraVikEngine>().CameraDirection);
		});
		this.resetButton.GetComponent<Button>().onClick.AddListener(delegate
		{
		});
		this.takePhotoButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Debug.Log("拍照");
			StartCoroutine(this.getTexture2d());
		});
		this.photoAlbumButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Debug.Log("相册");
			Debug.Log("上传");
			string address = this.ToBinary("未填写的地址");
			string mood = this.ToBinary("未发表心情...");
			string userId = "10001";
			string equipment = "oppo";
			Debug.LogError(mood);
			// destination and filename are assigned only in getTexture2d, so this uploads the latest
			// photo as saved there (photo is compressed by then and cannot be encoded again).
			byte[] bytes = File.ReadAllBytes(this.destination);
			// These fields go in the URL query, while the image goes in the multipart body that
			// UploadPNG builds.
			string query = string.Concat(new string[]
			{
				"?userShowType=0&userShowAddress=",
				address,
				"&clientEquipment=",
				equipment,
				"&userId=",
				userId,
				"&userShowDesc=",
				mood
			});
			StartCoroutine(this.UploadPNG(bytes, this.filename, query));
		});
		this.photographButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			Debug.Log("摄像");
		});
	}

	private IEnumerator getTexture2d()
	{
		int i = 0;
		while (i < this.UIButton.Length)
		{
			this.UIButton[i].SetActive(false);
			i++;
		}
		// The UI objects are hidden before this frame renders, so the pixels read below exclude
		// them. Turning them back on only shows from the next frame.
		yield return new WaitForEndOfFrame();
		this.photo = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		for (int j = 0; j < this.UIButton.Length; j++)
		{
			this.UIButton[j].SetActive(true);
		}
		this.photo.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, true);
		// The PNG bytes are taken before Compress, so the saved file keeps the uncompressed
		// pixels.
		byte[] bytes = this.photo.EncodeToPNG();
		this.photo.Compress(true);
		this.photo.Apply();
		DateTime now = DateTime.Now;
		// Date and time fields are appended without padding or separators.
		this.filename = string.Concat(new object[]
		{
			"Image",
			now.Year,
			now.Month,
			now.Day,
			now.Hour,
			now.Minute,
			now.Second,
			".png"
		});
		FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/test.txt");
		StreamWriter streamWriter;
		// test.txt is created on first use and then gains one saved file name per line.
		if (!fileInfo.Exists)
		{
			streamWriter = fileInfo.CreateText();
		}
		else
		{
			streamWriter = fileInfo.AppendText();
		}
		streamWriter.WriteLine(this.filename);
		streamWriter.Close();
		streamWriter.Dispose();
		this.destination = Application.persistentDataPath + "/" + this.filename;
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android the persistent-data path is replaced by a fixed DCIM subfolder, which is
			// created if it is missing.
			this.destination = "/mnt/sdcard/DCIM/ARphoto";
			if (!Directory.Exists(this.destination))
			{
				Directory.CreateDirectory(this.destination);
			}
			this.destination = this.destination + "/" + this.filename;
		}
		File.WriteAllBytes(this.destination, bytes);
	}

	private IEnumerator UploadPNG(byte[] bytes, string fileName, string query)
	{
		WWWForm form = new WWWForm();
		// The body carries the current frame count and the image bytes under the field name files.
		form.AddField("frameCount", Time.frameCount.ToString());
		form.AddBinaryData("files", bytes, fileName, "multipart/form-data");
		WWW w = new WWW(this.screenShotURL + query, form);
		yield return w;
		// A null error means the request finished without a reported error. Either way the outcome
		// is only logged.
		if (w.error != null)
		{
			Debug.Log("w.error:" + w.error);
		}
		else
		{
			Debug.Log("Finished Uploading Screenshot");
		}
		yield break;
	}

	/// <summary>
	/// Writes each UTF-8 byte as eight binary digits. For example, 'A' (byte 65) gives 01000001,
	/// and a three-byte character gives 24 digits, so the length is always eight times the byte
	/// count.
	/// </summary>
	public string ToBinary(string str)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		StringBuilder stringBuilder = new StringBuilder(bytes.Length * 8);
		for (int i = 0; i < bytes.Length; i++)
		{
			byte value = bytes[i];
			stringBuilder.Append(Convert.ToString(value, 2).PadLeft(8, '0'));
		}
		return stringBuilder.ToString();
	}
}
