/*
 * Static settings and counters for the UFO game, shared by its scripts. Awake finds the AR camera
 * and resets the tuning values, replacing the field initializers: for example, UFOspeed becomes
 * {2,4,6} and creatEnemyTime becomes {2,2,2}. Awake does not reset level, score, miss or b_count.
 */
using UnityEngine;
using System.Collections.Generic;

public class UFOGameData : MonoBehaviour {

	//关卡
	public static int level;

	//分数
	public static int score;
	
	//漏掉UFO数量
	public static  int miss;
	
	//发射子弹数
	public static int b_count;

	public static int enemyCount;

	public static GameObject gameObj;
	public static string targetId;

	public static GameObject ARGameObject;

	public static GameObject arCamera;

	/// <summary>
	///变疯的物体，还原的特效
	/// </summary>
	public static GameObject restsm;
	public static GameObject inforButton;

	void Awake()
	{
		// GameObject.Find returns null when the object is missing, so this line throws then.
		arCamera = GameObject.Find ("ZalraVikCamera").gameObject;
		bullentSpeed = 20;
		maxb_count = 20;
		maxEnemyCount = 20;
		levelCount = 3;
		levelScore = 5;
		UFOspeed = new float[]{2,4,6};
		creatEnemyTime = new float[]{2,2,2};
	}

	public static bool NextLevel = false;
	public static bool fail = false;
	public static bool win = false;
	public static int bullentSpeed = 20;
	public static int maxb_count = 20;
	public static int maxEnemyCount = 20;
	public static int levelCount = 3;
	/// <summary>
	/// UFOEnemyMove destroys every enemy once score reaches this value.
	/// </summary>
	public static int levelScore = 5;
	public static float[] creatEnemyTime = {1,1,1};

	public static float[] UFOspeed ={5,10,15};
	public static Dictionary<string,string> dic = new Dictionary<string, string>();

	public static string successText = "hi，小朋友，很高兴认识你哦，我们一起玩游戏吧！ ";
	public static string failText = "嘟～，找不到该宝贝呢！";

	private static string pString = null;
}
