/*
 * Routes clicks on the attached Button to HLButtonManage.LeaveButtonClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HLExit : MonoBehaviour {

    static UnityAction am;

	void Start () {
		
		transform.GetComponent<Button>().onClick.AddListener(delegate(){

			 HLButtonManage.LeaveButtonClick();

		});
	}
}
