/*
 * Sets the shared game object whose AudioSource PlayAudio uses, then centres it under Canvas.
 */
using UnityEngine;

public class HLSetScreen : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		HLGameDatas.game = gameObject;
		// Throws if no object named Canvas exists when this wakes.
		transform.parent = GameObject.Find ("Canvas").transform;
		
		transform.localScale = Vector3.one;
		
		transform.GetComponent<RectTransform> ().localPosition = Vector3.zero;
	}

}
