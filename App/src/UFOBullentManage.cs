/*
 * Detaches the bullet, moves it along local -Z at bullentSpeed units per second, and destroys it
 * after 2 seconds.
 */
using UnityEngine;

public class UFOBullentManage : MonoBehaviour {
	
	public float bullentSpeed;

	void Start () {
		transform.parent = null;
		Invoke ("DestroyB", 2);
    }

	void Update () {
		transform.Translate (-Vector3.forward*Time.deltaTime*bullentSpeed);
	}
	void DestroyB()
	{
		Destroy (this.gameObject);
	}
}
