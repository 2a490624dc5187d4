/*
 * Home panel controller. On enable it registers itself as HLGameDatas.cur, shows the exit button
 * and hides the back button; OnDisable reverses those changes and returns to touch music. The
 * first enable plays a greeting and starts a timed sequence, and later enables show the bianshen
 * object directly.
 */
using UnityEngine;
using System.Collections;

public class HLHome : MonoBehaviour {

    public GameObject back, exit, go, hello, bianshen,hand;//事件按钮，返回退出处理
	public GameObject tipRotate;
	bool firstEnable = true;

	void OnEnable()
	{
				HLGameDatas.cur = this.gameObject;
		
				hand.SetActive(false);
		
				hello.transform.parent.localScale = Vector3.one*1.3f;
				hello.transform.parent.localRotation = new Quaternion(0,180,0,0);
		
				// firstEnable is per instance, so only this component's first enable runs the greeting.
				if (firstEnable) {
						try {
			 
						// Exceptions are swallowed, so a missing BGM object doesn't stop the
						// greeting.
						HLGameDatas.BGM.GetComponent<HLBGM> ().PlayTouchBGM ();
						}
						catch
						{
				
						}
						firstEnable = false;
						hello.gameObject.SetActive (true);
						tipRotate.SetActive(true);
						StartCoroutine (wait (20));
				} else {
						tipRotate.SetActive(false);
						HLGameDatas.BGM.GetComponent<HLBGM> ().PauseBSM ();
			
						bianshen.SetActive (true);
				}
		
				Debug.Log (HLGameDatas.cur.name);
		
				back.SetActive (false);
                exit.SetActive(true);
		
		
	}
	
	void OnDisable ()
	{

		tipRotate.SetActive(false);
		HLGameDatas.BGM.GetComponent<HLBGM> ().PlayTouchBGM ();
		hello.gameObject.SetActive (false);
		bianshen.SetActive (false);
		back.SetActive (true);
        exit.SetActive(false);
	}
	/// <summary>
	/// Timeline from the first enable: the hand appears at 20 s, hides at 23 s, and at 32 s hello
	/// is swapped for bianshen. Unity stops the coroutine if the panel is deactivated earlier, and
	/// later enables do not restart it.
	/// </summary>
	IEnumerator wait(float time)
	{
		yield return new WaitForSeconds (time);
		hand.SetActive (true);
		yield return new WaitForSeconds (3);
		hand.SetActive (false);
		yield return new WaitForSeconds (9);
		hello.gameObject.SetActive (false);
		bianshen.SetActive (true);		bianshen.transform.parent.localScale = Vector3.one*1.3f;
		bianshen.transform.parent.localRotation = new Quaternion(0,180,0,0);
		
		HLGameDatas.BGM.GetComponent<HLBGM> ().PauseBSM ();
	}
}
