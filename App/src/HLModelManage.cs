/*
 * Attaches this model in front of the AR camera when it wakes, then keeps its uniform scale
 * between 0.5 and 2 on each frame.
 */
using UnityEngine;

public class HLModelManage : MonoBehaviour {

	void Awake()
	{
		// Throws if no ZalraVikCamera/camera object exists when this wakes.
		transform.parent = GameObject.Find("ZalraVikCamera/camera").transform;
		// Places it 1 unit ahead of and 0.2 below the camera, at 1.3 times scale.
		transform.localPosition = new Vector3(0,-0.2f,1);
		transform.localRotation = new Quaternion (0, 180, 0, 0);
		transform.localScale = Vector3.one*1.3f;
	}

	void Update()
	{

		// Only the x component is tested, and the scale is reset uniformly to the bound.
		if (transform.localScale.x > 2) {
			transform.localScale = Vector3.one*2;
		}
		else if (transform.localScale.x < 0.5f) {
			transform.localScale = Vector3.one*0.5f;
		}
	}
}
