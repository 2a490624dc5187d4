/*
 * Runs a tap-to-shoot level game. The object attaches itself under the AR camera, spawns enemies
 * on a timer and fires a bullet on each tap that hits neither an Enemy nor a UI collider. Score,
 * misses and bullets are kept in the static UFOGameData fields. CreatEnemy reschedules itself with
 * Invoke until the level's enemy cap is passed, while the static ScoreCount and MissUFO decide
 * win, fail or next level. Start must run first, because it sets UFOGameData.gameObj, which
 * ScoreCount uses to reach this component.
 */
using UnityEngine;
using System.Collections;

public class UFOGameManage : MonoBehaviour {

	public GameObject[] enemy;//敌人（3种不同的外星人）
	private static string fenshu;
	public Transform enemyParent;//所有敌人的父物体
	public GameObject bullent;//发射出的子弹
	public GameObject par;//爆炸特效！
	public GameObject ZalraVikCamera;//HiAR摄像机
	
	private Ray ray;//射线
	private RaycastHit hitInfo;//接受射线的碰撞信息

	private void Awake()
	{
		HLGameDatas.game = this.gameObject;
		//挂载射击脚本到HiAR摄像机上
		this.transform.parent = ZalraVikCamera.transform;
		// Placed 3 units below and 10 ahead in the camera's local space, so the launcher moves
		// with the camera.
		this.transform.localPosition = new Vector3 (0f, -3f, 10f);
		this.transform.localScale = Vector3.one;
	}

	// Use this for initialization
	void Start () {
		UFOGameData.gameObj = this.gameObject;//数据挂载到UFOGameData

		// Counters are zeroed before the first spawn, since CreatEnemy compares enemyCount against
		// maxEnemyCount.
		ReSetData();
		// Level must be set before CreatEnemy, which indexes its arrays with level-1, so level 1
		// uses index 0.
		UFOGameData.level = 1;
		CreatEnemy();
	}
	
	// Update is called once per frame
	void Update () {
		//点击屏幕开炮
		if (Input.GetMouseButtonDown (0)) {
			
			//是不失败或者成功都不开炮
			if (UFOGameData.win || UFOGameData.fail) {
				return;
			}

			//从摄像机发出射线
			ray = UFOGameData.arCamera.transform.GetChild(0).GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			
			//判断是否点击在敌人上
			if (Physics.Raycast(ray, out hitInfo) && hitInfo.collider.gameObject.tag=="Enemy") {
				// Taps that land on an Enemy or UI collider fire nothing.
				return;
			}
			
			//判断是否点击在按钮上
			if(Physics.Raycast(ray,out hitInfo)&&hitInfo.collider.gameObject.tag=="UI"){
				return;
			}
			
			//生成子弹
			CreatBullent();
			
			// The tap is turned into 0..1 viewport coordinates at depth 20. A tap at (540,960) on
			// a 1080x1920 screen gives (0.5,0.5,20), the point 20 units ahead of the view's
			// centre. The ray uses the first child's Camera, but this aim uses the Camera on
			// arCamera itself.
			Vector3 viewportPoint=new Vector3(Input.mousePosition.x/Screen.width,Input.mousePosition.y/Screen.height,20);
			
			Vector3 aimPoint=UFOGameData.arCamera.transform.GetComponent<Camera>().ViewportToWorldPoint(viewportPoint);
			
			transform.FindChild("Player/launcher_head").LookAt(aimPoint);
				
		}	
	}

	//生成敌人
	public void CreatEnemy()
	{
		// The count rises before the check. With maxEnemyCount 5, the sixth call returns without
		// spawning and without rescheduling, which ends the Invoke chain.
		UFOGameData.enemyCount++;
		
		//如果产生的敌人数量大于该关卡对应的最大外星人数量，则关闭
		if (UFOGameData.enemyCount > UFOGameData.maxEnemyCount) {
			
			return;
		}
		
		// enemyNum picks the prefab, speed and spawn delay for the current level. The next call is
		// scheduled before this spawn, so the chain runs until the cap or CancelInvoke.
		int enemyNum=UFOGameData.level-1;
		
		//出生时间
		Invoke("CreatEnemy", UFOGameData.creatEnemyTime[enemyNum]);
		
		//生成一个敌人
		GameObject enemyObj=Instantiate(enemy[enemyNum]) as GameObject;
		enemyObj.name=enemy[enemyNum].name;
		//添加到敌人集合中去
		enemyObj.transform.parent=transform.FindChild("Enemy");
		enemyObj.AddComponent<UFOEnemyMove>();
		//敌人的控制脚本挂载的时候为其赋值
		enemyObj.GetComponent<UFOEnemyMove>().UFOspeed=UFOGameData.UFOspeed[enemyNum];
		enemyObj.GetComponent<UFOEnemyMove>().bullent=this.bullent;
		enemyObj.GetComponent<UFOEnemyMove>().particle=this.par;
	}

	//生成子弹
	public void CreatBullent()
	{
		// Counted before the check. With maxb_count 10, the eleventh tap is clamped back to 10, so
		// the shown remaining count stays at 0, and the round fails.
		UFOGameData.b_count++;
		
		//子弹数用完则返回
		if (UFOGameData.b_count > UFOGameData.maxb_count) {
			UFOGameData.b_count=UFOGameData.maxb_count;
			UFOGameData.fail=true;//表示没有子弹，判定失败
			return;
		}

		gameObject.GetComponent<AudioSource>().Play();
		
		//生成子弹
		GameObject o=Instantiate(bullent) as GameObject;
		// The bullet sits at the origin of the launcher head's first child and takes its rotation,
		// so it flies where the head was just aimed.
		o.transform.parent=transform.FindChild("Player/launcher_head").GetChild(0);
		
		o.AddComponent<UFOBullentManage>();
		o.GetComponent<UFOBullentManage>().bullentSpeed=UFOGameData.bullentSpeed;
		
		o.transform.rotation=o.transform.parent.rotation;
		o.transform.localPosition=Vector3.zero;
		o.transform.localScale=Vector3.one*10;
	}

	//错过的ufo被销毁
	public static void MissUFO(GameObject ufo)
	{
		UFOGameData.miss++;
		//当错过的ufo和命中的ufo之和等于该关所能出现的ufo数量
		if (UFOGameData.miss + UFOGameData.score == UFOGameData.maxEnemyCount) {
			UFOGameData.fail=true;
			Debug.Log("失败");
		}
		Destroy (ufo);
	}

	//计分
	public static void ScoreCount()
	{
		UFOGameData.score++;

		// On the last level (level >= levelCount) this is a win. Otherwise the NextLevel flag
		// shows the cleared message, and the transition coroutine starts.
		if (UFOGameData.score >= UFOGameData.levelScore) {


			if(UFOGameData.level>=UFOGameData.levelCount)
			{
				UFOGameData.win=true;
			}
			else
			{
				UFOGameData.NextLevel=true;
				UFOGameData.gameObj.GetComponent<UFOGameManage>().NextLevel();
				
			}
		}
	}

	//清除数据
	public static void ReSetData()
	{
		UFOGameData.score = 0;
		UFOGameData.miss = 0;
		UFOGameData.b_count = 0;
		UFOGameData.enemyCount=0;
		Debug.Log ("清除数据");
	}

	//开始下一关
	public void NextLevel()
	{
		StartCoroutine (GoToNextLevel ());
	}

	/// <summary>
	/// Clears the counters and cancels the pending spawn right away, and deactivates rather than
	/// destroys the old enemies. After one second it resumes spawning only if the NextLevel flag is
	/// still set. Clearing that flag returns the UI to the status text.
	/// </summary>
	public IEnumerator GoToNextLevel()
	{
		UFOGameData.level++;
		UFOGameData.score = 0;
		UFOGameData.miss = 0;
		UFOGameData.b_count = 0;
		UFOGameData.enemyCount=0;
		CancelInvoke("CreatEnemy");
		
		//清空敌人
		foreach (Transform t in enemyParent) {
			if(t.gameObject.tag=="Enemy")
				t.gameObject.SetActive(false);
		}
		
		yield return new WaitForSeconds(1f);
		
		if(UFOGameData.NextLevel)
		{
			
			Debug.Log("关卡"+UFOGameData.level);
			UFOGameData.NextLevel=false;
			UFOGameData.gameObj.GetComponent<UFOGameManage>().CreatEnemy();
		}
	}
}
