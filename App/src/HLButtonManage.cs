/*
 * Static click handlers shared by the HL panels. Each plays a clip from HLAudioManage.allAudioClip
 * through PlayAudio. Most then switch panels by activating the HLRelation next or befor object and
 * deactivating the current one. Chosen motions are recorded in HLGameDatas and persisted in
 * PlayerPrefs.
 */
using UnityEngine;

public class HLButtonManage : MonoBehaviour
{

public static void HomeGoButtonClick(Transform t)
{
	PlayAudio (HLAudioManage.allAudioClip ["GoReplay"]);

	t.gameObject.SetActive (false);
	t.GetComponent<HLRelation> ().next.SetActive (true);
	//声音
}

public static void AnswerFalseButtonClick()
{

		PlayAudio (HLAudioManage.allAudioClip ["AnswerFalse"]);	
	//声音
}

public static void AnswerTrueButtonClick()
{

	PlayAudio (HLAudioManage.allAudioClip ["AnswerTrue"]);
	//声音
}

public static void BackButtonClick()
{


	PlayAudio (HLAudioManage.allAudioClip ["Back"]);	

		

		Debug.Log ("返回键");

		// HLGameDatas.cur is the panel that last registered itself in its OnEnable.
		HLGameDatas.cur.SetActive(false);
		HLGameDatas.cur.GetComponent<HLRelation>().befor.SetActive(true);

}
public static void EnterButtonClick(Transform t)
{

		PlayAudio (HLAudioManage.allAudioClip ["Enter"]);

		t.parent.GetComponent<HLRelation> ().next.SetActive (true);
		t.parent.gameObject.SetActive (false);

		// Runs after the parent is deactivated, so game music takes over from anything that
		// parent's OnDisable started.
		HLGameDatas.BGM.GetComponent<HLBGM> ().PlayGameBGM ();

}
public static void GameFinish()
{


		PlayAudio (HLAudioManage.allAudioClip ["pGameFinish"]);

}
public static void GetFlower()
{


		PlayAudio (HLAudioManage.allAudioClip ["GetFlower"]);

}
public static void LeaveButtonClick()
{

		Debug.Log ("退出");
		PlayAudio (HLAudioManage.allAudioClip ["Leave"]);
		UnitySendMessageToPhone.ShowWndTest (111);

}
    
    public static void LogoButtonClick()
{

}
public static void SelectButtonClick(Transform t)
{

		// The item's motion name is kept so AccountButton can store it as completed.
		HLGameDatas.curAnimatorMotion = t.parent.GetComponent<HLActiveInformation> ().Name;
		Transform panel = t.parent.parent.parent.parent;
		panel.GetComponent<HLRelation> ().next.SetActive (true);
		panel.gameObject.SetActive (false);
		PlayAudio (HLAudioManage.allAudioClip ["Select"]);
	//声音
}
public static void AnswerButtonClick()
{

}
public static void GoReplayButtonClick(Transform t)
{
	PlayAudio (HLAudioManage.allAudioClip ["GoReplay"]);
	Debug.Log ("重新播放");
	t.parent.GetComponent<HLActivity>().Replay();
	//声音;
}

public static void AccountButton(Transform t)
{
		HLGameDatas.BGM.GetComponent<HLBGM> ().PlayTouchBGM ();
		// Appends the current motion to the stored string when it is absent, e.g. "VIdle" plus
		// "PStep" becomes "VIdlePStep"; HLSelect.HadPass later checks this with Contains.
		PlayAudio (HLAudioManage.allAudioClip ["Back"]);	string s = PlayerPrefs.GetString ("AnimatorMotion");

		if (s != null && s != string.Empty) {
			if (!s.Contains (HLGameDatas.curAnimatorMotion)) {
				string m = PlayerPrefs.GetString ("AnimatorMotion") + HLGameDatas.curAnimatorMotion;
				PlayerPrefs.SetString ("AnimatorMotion", m);
			}
		} else {
			PlayerPrefs.SetString ("AnimatorMotion", HLGameDatas.curAnimatorMotion);
		}

		t.gameObject.SetActive (false);
		t.parent.GetComponent<HLAnswer> ().activity.SetActive (true);
		t.parent.gameObject.SetActive (false);

}

/// <summary>
/// One shared AudioSource plays every clip, so a new clip cuts off the previous one.
/// </summary>
public static void PlayAudio(AudioClip audioClip)
{
		HLGameDatas.game.transform.GetComponent<AudioSource>().clip = audioClip;
		
		HLGameDatas.game.transform.GetComponent<AudioSource>().Play();
}
}
