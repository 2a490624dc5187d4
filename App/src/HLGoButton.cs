/*
 * Passes this button's parent to HomeGoButtonClick, which hides it and shows its next panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HLGoButton : MonoBehaviour {
	void Start () {
		transform.GetComponent<Button> ().onClick.AddListener (delegate() {
		HLButtonManage.HomeGoButtonClick (transform.parent);

		});
	}
}
