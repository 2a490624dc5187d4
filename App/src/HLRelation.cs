/*
 * Links a panel to its previous and next panels for HLButtonManage navigation.
 */
using UnityEngine;



public class HLRelation : MonoBehaviour {

	public GameObject befor;
	public GameObject next;

}
