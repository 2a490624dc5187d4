/*
 * Bridges to native host code. On iOS it calls functions linked into the app through __Internal,
 * and on Android it calls static methods of the Java class named by SDK_JAVA_CLASS. Other
 * platforms make no native call.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class UnitySendMessageToPhone :
MonoBehaviour
{
	private const string SDK_JAVA_CLASS = "com.braroto.utils.unity.SDKUtil";
	
	[DllImport("__Internal")]
	public static extern void _ShowWndTest(int wndId);
	
	[DllImport("__Internal")]
	public static extern string _SendString(string st);
	
	//iOS发送信息给Unity固定格式接口
	public static void ShowWndTest (int wndId)
	{
		Debug.Log("返回");
		// SelectScene is loaded on every platform before the native side is told the window id.
		Application.LoadLevel("SelectScene");
		Debug.Log ("ShowWndTest:" + wndId);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_ShowWndTest (wndId);

		}
		//Android发送信息给Unity固定格式接口
		else if (Application.platform == RuntimePlatform.Android)
		{
			// The using block disposes the Java class reference once the call returns.
			using(AndroidJavaClass jc = new AndroidJavaClass (SDK_JAVA_CLASS))
			{
				jc.CallStatic("_ShowWndTest",wndId);
			}
		}
	}
	
	public static string GetParameter(string st)
	{
		// Stays null on platforms other than iOS and Android.
		string result = null;
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			result = _SendString (st);
			Debug.Log(result+"dayin");
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			using(AndroidJavaClass jc = new AndroidJavaClass (SDK_JAVA_CLASS))
			{
				result = jc.CallStatic<String>("getUnityParameter",st);
			}
		}
		
		return result;
	}
}
