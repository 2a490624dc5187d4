using UnityEngine;

/// <summary>
/// Applies Lean Touch twist and pinch every frame after Update.
/// </summary>
public class SimpleRotateScale : MonoBehaviour
{
	protected virtual void LateUpdate()
	{
		// Create a rotation delta based on the current twist angle (just the Z axis)
		// to make the elements rotate relative to the center
		Lean.LeanTouch.RotateObject(transform, Lean.LeanTouch.TwistDegrees, null);

		// Scale this GameObject with pinching
		Lean.LeanTouch.ScaleObject(transform, Lean.LeanTouch.PinchScale);
	}
}
