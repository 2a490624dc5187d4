/*
 * Drives a Unity camera from the target manager found among its parents. initCamera sets up the
 * attached Camera. In play mode, each LateUpdate has UpdateTracking read the manager's visible
 * target, track arVisible and the time of loss, and send FoundTarget or LostTarget upward on each
 * change. ApplyTracking then writes the stored pose into the local transform. The render callbacks
 * switch reversed backface culling on and off around each render when exactly one content flip is
 * set.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ZalraVikCamera : MonoBehaviour
{

    
    protected Vector3 arPosition;

    ZalraVikTargetManager _arTargetManager;

    protected Quaternion arRotation;

    protected float timeLastUpdate;


    protected float timeTrackingLost;

    protected bool arVisible;


    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool initCamera(float nearClipPlane, float farClipPlane, Matrix4x4 projectionMatrix, ref bool opticalOut)
    {

        Camera camera = this.gameObject.GetComponent<Camera>();

		camera.orthographic = false;
        camera.nearClipPlane = nearClipPlane;
        camera.farClipPlane = farClipPlane;
        camera.projectionMatrix = projectionMatrix;
        camera.clearFlags = CameraClearFlags.Nothing;
		camera.depth = 2;
        camera.transform.position = new Vector3(0, 0, 0);
        camera.transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
        camera.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Ignore layer 30 when rendering this camera.
        int cullingMask = camera.cullingMask;
        // With the default Everything mask (all bits set), only bit 30 is cleared, and every other
        // layer keeps its current setting.
        camera.cullingMask = cullingMask & ~(1 << 30);
		
        return true;
    }

    /*! This is a delegate function, called before the camera renders.  
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPreRender()
    {
        // The inequality is true when exactly one axis is flipped; a single mirror reverses
        // triangle winding, while two flips cancel out.
        if (ZalraVikEngine.ContentFlipH != ZalraVikEngine.ContentFlipV)
        {
            GL.SetRevertBackfacing(true);
        }
    }

	/*! This is a delegate function, called after the camera renders.  
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnPostRender()
    {
        if (ZalraVikEngine.ContentFlipH != ZalraVikEngine.ContentFlipV)
        {
            // Restores normal culling after this camera renders, so the reversed setting does not
            // carry over past this render.
            GL.SetRevertBackfacing(false);
        }
    }
    /*! 
     * It's important in this class, can be get attached object target tracked.
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ZalraVikTarget GetTarget()
    {
        
        ZalraVikTargetManager targetManager = GetARTargetManager();

        if (targetManager == null)
        {
            return null;
        }

        return targetManager.GetVisibleTarget();
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual ZalraVikTargetManager GetARTargetManager()
    {
        // The parent lookup is cached, but it is repeated on each call while no manager has been
        // found.
        if (_arTargetManager == null)
        {
            _arTargetManager = gameObject.GetComponentInParent<ZalraVikTargetManager>();
        }
        return _arTargetManager;
    }
	
    [MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateTracking()
	{
		timeLastUpdate = Time.realtimeSinceStartup;

		ZalraVikTarget arTarget = GetTarget();
		
		if (arTarget == null)
		{
			// Only the visible-to-lost change sends LostTarget, and its argument is null here.
			if(arVisible == true)
			{
				this.gameObject.SendMessageUpwards("LostTarget", arTarget, SendMessageOptions.DontRequireReceiver);

				timeTrackingLost = timeLastUpdate;
				arVisible = false;
			}
		}
		else if (arTarget.Visible) {
			
            // The identity matrix gives a stored position of (0, 0, 0) and an identity rotation.
            Matrix4x4 matrix = Matrix4x4.identity;
			
			arPosition = MathFunctions.PositionFromMatrix(matrix);
			arRotation = MathFunctions.QuaternionFromMatrix(matrix);

			if(arVisible == false)
			{
					this.gameObject.SendMessageUpwards("FoundTarget", arTarget, SendMessageOptions.DontRequireReceiver);

					arVisible = true;
			}

        } else if (arVisible == true)
        {
			timeTrackingLost = timeLastUpdate;

			arVisible = false;
		}
	}
    /*! This is called when object  render the apply its tranform to update the object transform.
     * Object's transform is get from UpdateTracking API.
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ApplyTracking()
    {
        // While not visible, the transform keeps the last pose that was applied.
        if (arVisible)
        {
            this.transform.localPosition = arPosition;
            this.transform.localRotation = arRotation;
        }
    }
	/*! The easy late Update for late tracking update request
     * 
     */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
        // The scale is reset before the play-mode check, so this also runs in the editor.
        this.transform.localScale = Vector3.one;
        if (Application.isPlaying == false)
        {
            return;
        }
        UpdateTracking();
        ApplyTracking();
    }
}
