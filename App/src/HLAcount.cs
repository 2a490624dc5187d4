/*
 * Pauses background music each time it is enabled, and sends this transform to
 * HLButtonManage.AccountButton on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class HLAcount : MonoBehaviour
{
	public GameObject sb;

	private void OnEnable()
	{
		HLGameDatas.BGM.GetComponent<HLBGM>().PauseBSM();
	}

	private void Start()
	{
		this.sb.GetComponent<Button>().onClick.AddListener(delegate
		{
			HLButtonManage.AccountButton(transform);
		});
	}
}
