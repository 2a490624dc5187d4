/*
 * Routes clicks on the attached Button to GoReplayButtonClick, which replays the parent's
 * HLActivity.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HLReplayButton : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
		transform.GetComponent<Button>().onClick.AddListener(delegate(){
			
			HLButtonManage.GoReplayButtonClick(transform);

		});
	}
}
