/*
 * Drives the status text and the replay button. OnGUI picks a message from the UFOGameData flags
 * and enables the button only after a win or a fail. A click resets everything to level 1 and
 * starts spawning again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UFOInformation : MonoBehaviour {

	public Transform EnemyParent;

	private Text text;
	private Button button;
	// Use this for initialization
	void Start () {
		text = transform.GetComponent<Text> ();
		button = transform.GetComponent<Button> ();


		button.onClick.AddListener (RePlayButtonClick);
	}

	//重玩按钮的点击事件
	public void RePlayButtonClick()
	{
		UFOGameManage.ReSetData ();
		UFOGameData.win = false;
		UFOGameData.fail = false;
		UFOGameData.level = 1;
		// Cancelling first keeps the old spawn chain from running beside the one CreatEnemy starts
		// below.
		UFOGameData.gameObj.GetComponent<UFOGameManage>().CancelInvoke("CreatEnemy");
		
		//把之前的关卡的敌人清除
		foreach (Transform t in EnemyParent) {
			if(t.gameObject.tag=="Enemy")
			{
				t.gameObject.SetActive(false);
			}
		}
		
		UFOGameData.gameObj.GetComponent<UFOGameManage>().CreatEnemy();
	}

	//OnGUI中显示文字
	void OnGUI()
	{	
		if (UFOGameData.win) {
			text.text="恭喜你通关全部关卡，点击重玩";
			button.enabled=true;
		}else if (UFOGameData.fail) {
			text.text="很遗憾闯关失败，点击重玩";
			button.enabled=true;
		}else if (UFOGameData.NextLevel) {
			text.text="本关通过，即将进入下一关";
			button.enabled=false;
		} else {
			// Remaining bullets are maxb_count - b_count, e.g. 10 - 3 shows 7.
			text.text="关卡："+UFOGameData.level+"得分："+UFOGameData.score+"子弹数："+(UFOGameData.maxb_count-UFOGameData.b_count);

			button.enabled=false;
		}
		
	}
}
