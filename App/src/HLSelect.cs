/*
 * Builds the motion selection grid. Start clones the AMI template once per name in N, fills each
 * clone's HLActiveInformation and sprite, then destroys the template. Each OnEnable registers this
 * panel as HLGameDatas.cur and refreshes every item's completed state from PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HLSelect : MonoBehaviour {


	public GameObject Title;
	public GameObject Grid;
	public string[] N;

	public GameObject AMI;
	void Awake()
	{

		N = new string[]{"VIdle","PIdle","VStep","PStep","Wrestling","StandUp"};
	}


	void Start () {
		// The outer loop runs once.
		for (int j = 0; j < 1; j++) {
			for (int i = 0; i < N.Length; i++) {
				
				GameObject g = (GameObject)Instantiate (AMI);
				
				g.SetActive (true);
				
				g.transform.parent = Grid.transform;
				
				g.transform.localScale = Vector3.one;
				
				g.GetComponent<HLActiveInformation> ().Name = N [i];
				
				g.name = N [i];
				
				g.GetComponent<HLActiveInformation> ().have = HadPass (N[i]);
				g.GetComponent<HLActiveInformation> ().first = IsFirst (N[i]);
				
				// The sprite key is the motion name plus "True", e.g. "VIdleTrue", as loaded by
				// HLImageManage.
				g.transform.FindChild ("Image").FindChild ("Image").GetComponent<Image> ().sprite = HLImageManage.allSprite [N [i] + "True"];
				

				
			}
			Destroy (AMI);
		}

		

	}
	void OnEnable()
	{


		HLGameDatas.cur = this.gameObject;
		Debug.Log (HLGameDatas.cur.name);
		
		Title.GetComponent<Image>().sprite = HLImageManage.allSprite["xbt"];
		
		
		for (int i = 0; i < Grid.transform.childCount; i++) {
			// Child index i is paired with N[i], so the Grid's children must follow N's order.
			Grid.transform.GetChild(i).GetComponent<HLActiveInformation>().have = HadPass(N[i]);
		}
		
	}
	/// <summary>
	/// Only the exact stored value "false" gives false; a missing, empty or other value counts as
	/// first.
	/// </summary>
	bool IsFirst(string n)
	{
		string s = PlayerPrefs.GetString ("bool" + n);
		
		if (s != null && s != string.Empty) {
			
			if(s == "false")
			{
				return false;
			}
			
			return true;
		}
		
		
		return true;
	}
	
	/// <summary>
	/// A substring test on the stored motion list, e.g. "VIdlePStep" contains "PStep" but not
	/// "StandUp".
	/// </summary>
	bool HadPass (string n)
	{
		string s = PlayerPrefs.GetString ("AnimatorMotion");
		
		Debug.Log (s + "sss" + n);
		
		if (s != null && s != string.Empty) {
			
			if(s.Contains(n))
			{
				return true;
			}

			return false;
		}
		

		

		
		return false;
	}
}
