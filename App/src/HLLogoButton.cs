/*
 * Routes clicks on the attached Button to HLButtonManage.LogoButtonClick, which does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HLLogoButton : MonoBehaviour {

	static UnityAction aq;

	// Use this for initialization
	void Start () {
		transform.GetComponent<Button>().onClick.AddListener(delegate(){

			 HLButtonManage.LogoButtonClick();

		});
	}
}
