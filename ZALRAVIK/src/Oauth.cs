/*
 * Builds the signed request parameters for the SDK's auth, resource and crash-report calls from
 * device, app and network details that Unity reports. getStringArrayList gathers an ordered list
 * of values, ending with the app secret. The two table builders pair that list with paramsName by
 * position and join the pairs as a query string. They ask ZalraVikPlugin for a signature and
 * return the Base64 of the joined string under "data". setAppKey and setAppSecret should be called
 * first, because the list reads their static fields on every call.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;



public class Oauth {

	// ----------------基础信息-------------

	private static string appKey;
	private static string secret;
	/// <summary>
	/// Set to 0.0 in the static constructor and not changed anywhere else in this class, so
	/// requests always send zero coordinates.
	/// </summary>
	private static double latitude;
	private static double longtitude;
	private static string versionName;
	public static string oauthUrl;

	private static System.Random randGen;

	private static char[] numbersAndLetters;  // 随机生成的唯一标识nonce

	/// <summary>
	/// Names matched by index to the values from getStringArrayList, so both must keep the same
	/// order and length (18). The last name, secret, is never written into the data string.
	/// </summary>
	private static string[] paramsName;   // 初始化认证请求参数数组

	static Oauth()
	{
		latitude = 0.0;
		longtitude = 0.0;
		versionName = "1.1.13";  // 当前SDK版本
		oauthUrl = "https://api.vendor.example/auth/sdk";
		randGen = new System.Random();
		numbersAndLetters = "0123456789abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
		paramsName = new string[] { "appKey", "timestamp", "nonce", "longitude", "latitude", "nettype", "version", "udid", "client", "appName", "identifier", "companyName", "unityVersion", "resolution", "os", "osVersion", "deviceType", "secret" };
	}

	/**
		 * 设置应用Key
		 * 
		 * @param key
		 */
	public static void setAppKey(string key)
	{
		appKey = key;
	}

	/**
	 * 设置应用密钥
	 * 
	 * @param sec
	 */
	public static void setAppSecret(string  sec)
	{
		secret = sec;
	}

	/**
	 * 获取认证接口所需参数
	 * 
	 * @return context中文本类型参数  Hashtable
	 */
	public static Hashtable getAuthTable()
	{
		Hashtable hashtable = getSignatureValue4AuthTable(getStringArrayList());

		return hashtable;
	}

	/**
	 * 获取资源接口所需参数
	 * 
	 * @return context中文本类型参数  Hashtable
	 */
	public static Hashtable getPublicTable()
	{
		Hashtable hashtable = getPublicPostTable(getStringArrayList());

		return hashtable;
	}

    /**
    * 获取异常上报接口所需参数
    * 
    * @return context中文本类型参数  Hashtable,包含： token、crash log
    */
    public static Hashtable getCrashLogTable(string appKey, string secret, string token, string log)
    {
        // Reuses the auth table, so the result holds "data", "token" and "content". Hashtable.Add
        // would throw only if a key repeated, and these three keys are distinct.
        Hashtable hashtable = getSignatureValue4AuthTable(getStringArrayList());

        hashtable.Add("token", token);
        hashtable.Add("content", log);

        return hashtable;
    }


	/**
	 * 为签名组织所需网络信息 security
	 */

	private static ArrayList getStringArrayList()
	{
		ArrayList list;
		string n, d, e, p, w;
		bool nonet;
		bool t;
		bool wifi;

		// The order of the Add calls below is the wire order, since each value is labelled by the
		// paramsName entry at the same index.
		list = new ArrayList();

		list.Add(appKey);
		list.Add(GetTimeStamp(false));
		list.Add(randomString(8));
		list.Add(longtitude);
		list.Add(latitude);

		// NetworkReachability has three values, so one of "nonet", "wifi" or "3g" is added and the
		// list stays aligned with paramsName.
		nonet = Application.internetReachability == NetworkReachability.NotReachable;
		if (nonet)
		{
			// 网络不可用
			list.Add("nonet");
		}
		else
		{
			wifi = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
			if (wifi)
			{
				list.Add("wifi");
			}
			else
			{
				t = Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
				if (t)
				{
					list.Add("3g");
				}
			}
		}

		list.Add(versionName);
		list.Add(SystemInfo.deviceUniqueIdentifier);
		// Sits in the "client" slot. The companyName slot further down gets its own escaped copy
		// of the same value.
		list.Add(Uri.EscapeUriString(Application.companyName ?? ""));

		if (Application.productName != null)
		{
			n = Uri.EscapeUriString(Application.productName);
		}
		else
		{
			n = "";
		}
		list.Add(n);

		list.Add(Application.bundleIdentifier ?? "");

		if (Application.companyName != null)
		{
			d = Uri.EscapeUriString(Application.companyName);
		}
		else
		{
			d = "";
		}
		list.Add(d);

		list.Add(Application.unityVersion ?? "");
		// Formats like "1920x1080" for the resolution slot.
		list.Add(Screen.width + "x" + Screen.height);

		e = Uri.EscapeUriString(string.Format("{0}",Application.platform));
		list.Add(e);

		w = Uri.EscapeUriString(SystemInfo.operatingSystem ?? "");
		list.Add(w);

		p = Uri.EscapeUriString(SystemInfo.deviceModel ?? "");
		list.Add(p);

		list.Add(secret);

		return list;
	}

	/**
	 * 认证接口签名算法
	 * 
	 * @param ls
	 *            签名所需参数列表，末项为应用密钥
	 * @return Context中文本类型参数  Hashtable
	 */
	public static Hashtable getSignatureValue4AuthTable(ArrayList ls)
	{
		Hashtable cymezaContext;
		StringBuilder stringBuilder;
		string apiKey, nonce, longitude, latitude, nettype, version, timestamp, secret, signatureV;

		// 创建一个HashTable用来放网络请求
		cymezaContext = new Hashtable();
		stringBuilder = new StringBuilder();

		// Stops one short of paramsName.Length, so the trailing secret never goes into the encoded
		// data. A null value concatenates as an empty string.
		for (int i = 0; i < paramsName.Length - 1; i++)
		{
			stringBuilder.Append(paramsName[i] + "=" + ls[i] + "&");
		}

		apiKey = (string)ls[0];
		secret = (string)ls[ls.Count - 1];
		timestamp = (string)ls[1];
		nonce = (string)ls[2];
		longitude = ls[3].ToString();
		latitude = ls[4].ToString();
		nettype = (string)ls[5];
		version = (string) ls[6];

		// 完成签名
		signatureV = ZalraVikPlugin.zalravikAuthEncryption(apiKey, secret, timestamp, nonce, longitude, latitude, nettype, version);

		stringBuilder.Append("signature=" + signatureV + "&");

		// Substring drops the final '&'. For example, "appKey=k&…&signature=s&" becomes
		// "…&signature=s" before it is encoded with Encoding.Default and then Base64.
		byte[] s = Encoding.Default.GetBytes(stringBuilder.ToString().Substring(0, stringBuilder.Length - 1));
		cymezaContext.Add("data", Convert.ToBase64String(s));

		return cymezaContext;
	}

	/**
		 * 公共接口 请求加密算法
		 * 
		 * @param ls
		 *            签名所需参数列表，末项为应用密钥
		 * @return Context中文本类型参数  Hashtable
		 */
	public static Hashtable getPublicPostTable(ArrayList ls)
	{
		Hashtable cymezaContext;
		StringBuilder stringBuilder;
		string apiKey, nonce, longitude, latitude, nettype, version, timestamp, secret, signatureV;


		// 创建一个HashTable用来放网络请求
		cymezaContext = new Hashtable();
		stringBuilder = new StringBuilder();

		for (int i = 0; i < paramsName.Length - 1; i++)
		{
			stringBuilder.Append(paramsName[i] + "=" + ls[i] + "&");
		}

		apiKey = (string)ls[0];
		secret = (string)ls[ls.Count - 1];
		timestamp = (string)ls[1];
		nonce = (string)ls[2];
		longitude = ls[3].ToString();
		latitude = ls[4].ToString();
		nettype = (string)ls[5];
		version = (string)ls[6];

		// 完成签名

		signatureV = ZalraVikPlugin.zalravikRequestEncryption(apiKey, secret, timestamp, nonce, longitude, latitude, nettype, version, "", 0, "");

		cymezaContext.Add("signature", signatureV);

		byte[] s = Encoding.Default.GetBytes(stringBuilder.ToString().Substring(0, stringBuilder.Length - 1));
		cymezaContext.Add("data", Convert.ToBase64String(s));


		return cymezaContext;
	}

	private static string randomString(int length)
	{
		char[] randBuffer;
		string returnValue;
		// A non-positive length returns the literal "-1" instead of random text.
		if (length < 1)
			return "-1";
		randBuffer = new char[length];
		for (int i = 0; randBuffer.Length > i; i++)
		{

			// Each character is drawn from indices 0 to 70 of numbersAndLetters. Digits appear
			// twice in that table, so they are drawn more often than letters.
			randBuffer[i] = numbersAndLetters[randGen.Next(71)];
		}
		returnValue = new string(randBuffer);

		return returnValue;
	}

	/**
		 * 生成时间戳
		 * 
		 * @param bflag
		 *            false单位：毫秒 true单位：秒
		 * @return
		 */

	public static string GetTimeStamp(bool bflag) {
		TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);

		string retval = string.Empty;
		long n;
		if (!bflag) {
			// Convert.ToInt64 rounds the fractional value to the nearest whole number instead of
			// truncating it. The list uses the millisecond form, because it passes false.
			n = Convert.ToInt64(ts.TotalMilliseconds);
			retval = n.ToString();
		} else {
			n = Convert.ToInt64(ts.TotalSeconds);
			retval = n.ToString();							
		}
		return retval;
	}

}
