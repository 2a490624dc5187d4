/*
 * Sends code 111 through UnitySendMessageToPhone.ShowWndTest when the attached Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExitButton : MonoBehaviour {

    static UnityAction aw;

	// Use this for initialization
	void Start () {
		transform.GetComponent<Button>().onClick.AddListener(delegate(){
			
			UnitySendMessageToPhone.ShowWndTest(111);

		});
	}
}
