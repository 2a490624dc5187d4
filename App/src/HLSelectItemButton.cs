/*
 * Routes clicks on the attached Button to SelectButtonClick, which records the item's motion name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HLSelectItemButton : MonoBehaviour {

	

	// Use this for initialization
	void Start () {
		transform.GetComponent<Button>().onClick.AddListener(delegate(){
			
			HLButtonManage.SelectButtonClick(transform);

		});
	}
}
