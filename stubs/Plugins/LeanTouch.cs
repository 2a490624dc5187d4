// Stand-in for the Lean Touch asset (namespace Lean, class LeanTouch) as SimpleRotateScale uses it:
// TwistDegrees and PinchScale are worked out from the two touches of the current frame (their
// position and deltaPosition), so no component has to be placed for them; RotateObject and
// ScaleObject apply them as Lean Touch does.
using UnityEngine;

namespace Lean
{
	public class LeanTouch : MonoBehaviour
	{
		/// <summary>How far the line between two fingers turned this frame, counter-clockwise positive; 0 without two touches.</summary>
		public static float TwistDegrees
		{
			get
			{
				Vector2 now, before;
				if (!Fingers(out now, out before) || now.sqrMagnitude == 0f || before.sqrMagnitude == 0f)
					return 0f;
				double turn = System.Math.Atan2(now.y, now.x) - System.Math.Atan2(before.y, before.x);
				turn = turn * 180.0 / System.Math.PI;
				while (turn > 180.0) turn -= 360.0;
				while (turn <= -180.0) turn += 360.0;
				return (float)turn;
			}
		}

		/// <summary>Distance between two fingers now over a frame ago; 1 without two touches.</summary>
		public static float PinchScale
		{
			get
			{
				Vector2 now, before;
				if (!Fingers(out now, out before) || before.magnitude == 0f)
					return 1f;
				return now.magnitude / before.magnitude;
			}
		}

		// The vector from the first finger to the second, now and a frame ago.
		static bool Fingers(out Vector2 now, out Vector2 before)
		{
			now = before = Vector2.zero;
			if (Input.touchCount < 2)
				return false;
			Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
			now = b.position - a.position;
			before = (b.position - b.deltaPosition) - (a.position - a.deltaPosition);
			return true;
		}

		/// <summary>Turns the object about the camera's view axis (Camera.main when none is given).</summary>
		public static void RotateObject(Transform transform, float deltaRotation, Camera camera = null)
		{
			if (transform == null || deltaRotation == 0f)
				return;
			if (camera == null)
				camera = Camera.main;
			Vector3 axis = camera != null ? camera.transform.forward : Vector3.forward;
			transform.rotation = Quaternion.AngleAxis(deltaRotation, axis) * transform.rotation;
		}

		public static void ScaleObject(Transform transform, float scale)
		{
			if (transform == null || scale == 1f)
				return;
			transform.localScale *= scale;
		}
	}
}
