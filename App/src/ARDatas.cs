/*
 * Static fields shared across scripts: result texts, the scan-ray and cloud-recognition flags, a
 * target id and an AR object.
 */
using UnityEngine;

public class ARDatas : MonoBehaviour {
	public static string successText = "成功";
	public static string failText = "失败";
	public static bool showRay;//扫描射线
	public static bool showYZM;
	public static string targetId;
	public static GameObject ARGameObject;
	public static bool isUseCloud;
}
