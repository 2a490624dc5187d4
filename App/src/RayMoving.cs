/*
 * Moves its object downward at 400 units per second. When its world y reaches zero, and on enable,
 * it jumps back to a local y equal to the screen height.
 */
using UnityEngine;

public class RayMoving : MonoBehaviour
{
	private float speed = 400f;

	private void Start()
	{
		Debug.Log(Screen.height);
	}

	private void Update()
	{
		transform.Translate(-Vector3.up * Time.deltaTime * this.speed);
		if (transform.position.y <= 0f)
		{
			this.FirstPosition();
		}
	}

	private void OnEnable()
	{
		this.FirstPosition();
	}

	private void FirstPosition()
	{
		transform.localPosition = new Vector3(0f, Screen.height, 0f);
	}
}
