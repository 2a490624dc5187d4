/*
 * Hides its own object 8 seconds after each time it is enabled.
 */
using UnityEngine;
using System.Collections;

public class HLMaskManage : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
		StartCoroutine (wait ());
	}
	
	IEnumerator wait () {
		yield return new WaitForSeconds (8);
		gameObject.SetActive (false);
	}

}
