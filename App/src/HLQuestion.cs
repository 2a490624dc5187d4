/*
 * A quiz picture button. Clicking it plays the right or wrong sound and shows the trueFalse mark.
 * After 0.1 seconds a correct answer opens the Account panel with its Success child, and a wrong
 * one hides the mark again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class HLQuestion : MonoBehaviour {
	public bool QA;
	public GameObject Picture;
	public GameObject trueFalse;

	GameObject account; 

		// Use this for initialization
		void Start () {

		// Account is looked up once, as a sibling two levels up from this object.
		account = transform.parent.parent.FindChild("Account").gameObject;

		Picture.GetComponent<Button>().onClick.AddListener(delegate(){

			StartCoroutine(wait());
		});
	}

	IEnumerator wait()
	{
		if (QA) {
			HLButtonManage.AnswerTrueButtonClick();
		} else {
			HLButtonManage.AnswerFalseButtonClick();
		}

		trueFalse.SetActive (true);
		yield return new WaitForSeconds(0.1f);
		if (QA) {
			account.SetActive(true);

			HLButtonManage.GameFinish();
			account.transform.FindChild("Success").gameObject.SetActive(true);

		} else {
			trueFalse.SetActive(false);
		}
	}
}
