/*
 * Routes clicks on the attached Button to HLButtonManage.EnterButtonClick with this transform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HLGameButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		transform.GetComponent<Button> ().onClick.AddListener (delegate()
        {
		HLButtonManage.EnterButtonClick(transform);

		});
	}
}
