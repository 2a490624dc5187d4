// Stand-in for the EasyGesture asset (the touch gesture component DragExample listens to): placed in
// the scene, it reads one finger (or the mouse) each frame and raises the static onDrag event.
// A press held longer than swipeTime is a drag: each frame's horizontal move raises LeftDrag or
// RightDrag with speed = pixels per second / 100. A press released within swipeTime after moving at
// least swipeDistance pixels sideways is a swipe: SwipeLeft or SwipeRight once, same speed measure.
using UnityEngine;

public class EasyGesture : MonoBehaviour
{
	public enum Gesture { LeftDrag, RightDrag, SwipeLeft, SwipeRight }

	public delegate void DragHandler(Gesture type, float speed);
	public static event DragHandler onDrag;

	public float swipeTime = 0.2f;
	public float swipeDistance = 50f;

	bool down;
	float heldTime;
	Vector2 last;
	float pendingX;

	void Update()
	{
		bool held;
		Vector2 pos;
		if (Input.touchCount > 1)
		{
			down = false; // two fingers: a pinch, not a drag
			return;
		}
		if (Input.touchCount == 1)
		{
			Touch t = Input.GetTouch(0);
			held = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
			pos = t.position;
		}
		else
		{
			held = Input.GetMouseButton(0);
			Vector3 m = Input.mousePosition;
			pos = new Vector2(m.x, m.y);
		}
		float dt = Time.deltaTime > 0f ? Time.deltaTime : 1f / 30f;

		if (held && !down)
		{
			down = true;
			heldTime = 0f;
			pendingX = 0f;
			last = pos;
			return;
		}
		if (!held)
		{
			if (down && heldTime <= swipeTime && System.Math.Abs(pendingX) >= swipeDistance)
				Raise(pendingX < 0 ? Gesture.SwipeLeft : Gesture.SwipeRight, System.Math.Abs(pendingX) / System.Math.Max(heldTime, dt) / 100f);
			down = false;
			return;
		}

		float dx = pos.x - last.x;
		float dy = pos.y - last.y;
		last = pos;
		heldTime += dt;
		if (heldTime <= swipeTime)
		{
			pendingX += dx;
			return;
		}
		dx += pendingX;
		pendingX = 0f;
		if (dx != 0f && System.Math.Abs(dx) >= System.Math.Abs(dy))
			Raise(dx < 0 ? Gesture.LeftDrag : Gesture.RightDrag, System.Math.Abs(dx) / dt / 100f);
	}

	static void Raise(Gesture type, float speed)
	{
		DragHandler handler = onDrag;
		if (handler != null)
			handler(type, speed);
	}
}
