/*
 * Sends this button's clicks to HLButtonManage.BackButtonClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class HLBack : MonoBehaviour
{
	private void Start()
	{
		transform.GetComponent<Button>().onClick.AddListener(delegate
		{
			HLButtonManage.BackButtonClick();
		});
	}
}
