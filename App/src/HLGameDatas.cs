/*
 * Static state shared across the HL scripts: the active panel, the chosen motion, and the
 * background music and game objects that hold the audio sources.
 */
using UnityEngine;

public class HLGameDatas : MonoBehaviour {

    public static string curGrand = "xiaotuban";

    public static GameObject curObj;
	public static string curAnimatorMotion;
	public static GameObject befor;
	public static GameObject cur;
	public static GameObject BGM;
	public static GameObject game;

	public static bool toleft = false;
	public static bool toright = false;
}
