using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Shows, places and scales child content while its parent target is visible, and hides it again
/// once the target has stayed lost for remainVisibleSeconds.
/// </summary>
public class ZalraVikBaseObjectMonoBehaviour : MonoBehaviour
{
	private ZalraVikTarget _target;
 
	private bool visible;
 
	private float timeTrackingLost;
 
	private float remainVisibleSeconds;
	
  private bool visibleOrRemain;
	
    /// <summary>
    /// When true, tracking sets localScale from the screen ratio, so it is not reset to one each
    /// frame.
    /// </summary>
    private bool playFullScreen;

    //! It is the target to which this object is effected
    /*!
      \return target effective
    */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ZalraVikTarget GetTarget()
    {
        if (_target == null)
        {
            // Looked up once and cached; the lookup runs again only while no parent target has
            // been found.
            _target = this.gameObject.GetComponentInParent<ZalraVikTarget>();
        }

        return _target;
    }

    //! ターゲットマネージャー
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual ZalraVikTargetManager GetZalraVikTargetManager()
    {
        return ZalraVikEngine._zalravikTargetManager;
    }

    //! When Start is called while playing, the child objects are hidden.
    [MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual void Start ()
	{
		// In the editor the children are left active so the content can be placed; they are hidden
		// only in play mode.
		if (UnityEngine.Application.isPlaying == false) 
		{
			for ( int i = 0 ; i < transform.childCount; i++ ) {
				transform.GetChild(i).gameObject.SetActive(true);
			}

			return;
		}

        for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(false);
		}
    }

    //! Shows the content when its target is found.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnTargetFound(string targetName)
    {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    //! Hides the content once its target is lost.
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnTargetLost(string targetName)
    {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

	/*! This is called late update. Logic to maintain the object tracking.
	 * As soon as is tracking, or tracked the object is shown, if lost and then call the hidden event.
	 */
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ObjectLateUpdate()
    {
        // Scale is reset every frame so that a full screen scale from an earlier frame does not
        // carry over.
        if (!playFullScreen)
            this.transform.localScale = Vector3.one;

        if (!UnityEngine.Application.isPlaying)
            return;

        ZalraVikTargetManager targetManager = GetZalraVikTargetManager();
        if (targetManager == null)
        {
            // With no manager or no target, both flags are cleared without sending OnTargetLost.
            visibleOrRemain = false;
            visible = false;
            return;
        }

        ZalraVikTarget target = GetTarget();
        if (target == null)
        {
            visibleOrRemain = false;
            visible = false;
            return;
        }

        float currentTime = Time.realtimeSinceStartup;

        ZalraVikTarget visibleTarget = targetManager.GetVisibleTarget();

		if( visibleTarget != null && target.Visible )
		{ 
			// OnTargetFound is sent only on the frame the target becomes visible, while
			// OnTargetTracked is sent on every visible frame.
			bool stateChanged = !visible;

			visible = visibleOrRemain = true;
			
			if(stateChanged)
			{
				this.gameObject.BroadcastMessage("OnTargetFound", target.NFTDataName, 
				                                SendMessageOptions.DontRequireReceiver); 
			}

			updateTransform(targetManager, target);
			this.gameObject.BroadcastMessage("OnTargetTracked", target.NFTDataName, 
			                           SendMessageOptions.DontRequireReceiver); 
		}
		else
		{
			bool wasVisible = visible;
			visible = false;
			
			if(wasVisible)
			{
				// The lost time is stamped only on the first frame after tracking stops, so the
				// grace period is counted from that moment.
				timeTrackingLost = currentTime;	
			}

			// visibleOrRemain stays true during the grace period, and clearing it here makes
			// OnTargetLost fire once per loss.
			if (visibleOrRemain && currentTime - timeTrackingLost >= remainVisibleSeconds)
			{
				visibleOrRemain = false;

				this.gameObject.BroadcastMessage("OnTargetLost", target.NFTDataName, 
			                                SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    //! PlayFullScreen Flag, if true the object is scaled to the full screen ratio while tracking.
    public bool PlayFullScreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return playFullScreen;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            playFullScreen = value;
        }
    }
    
    //! it is the transform update API which can be call to update the tracking results.
    /*!
      \param targetManager associated target manager, target target tracking result
    */
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void updateTransform( ZalraVikTargetManager targetManager, ZalraVikTarget target )
    {
        Matrix4x4 pose = Matrix4x4.identity * target.TransformationMatrix;

        // Positions are divided by the target's show ratio; with a ratio of 2, a pose offset of 10
        // units becomes 5.
        float NFTShowRatio = 1 / target.NFTShowRatio;

        recieveTransform(pose, NFTShowRatio);

        if (playFullScreen)
        {
            float fullRatio = getFullScreenRatio(target);
            this.transform.localScale = new Vector3(fullRatio, 1f, fullRatio);
        }
    }

    //! It is an implementation of the virtual to shape changes applied to the object for the matrix data and scaling API.
    /*!
     \param pose 姿勢指定,NFTShowRatio目標の拡大比率.
    */
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void recieveTransform(Matrix4x4 pose, float NFTShowRatio)
    {
        this.transform.position = MathFunctions.PositionFromMatrix(pose) * NFTShowRatio;
        this.transform.rotation = MathFunctions.QuaternionFromMatrix(pose);

    }

    /// <summary>
    /// Gets the full screen ratio for a target, i.e. target referenceNFT.
    /// </summary>
    /// <returns>The full screen ratio.</returns>
    /// <param name="target">Target.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float getFullScreenRatio(ZalraVikTarget target)
    {
        //画面の縦横比
        int largerScreenSide = Screen.width > Screen.height ? Screen.width : Screen.height;
        int smallerScreenSide = Screen.width > Screen.height ? Screen.height : Screen.width;
        float smallerSide = smallerScreenSide;

        // Height the target would have if its width filled the smaller screen side; a 1080 px side
        // and a 3:4 target give 810.
        float targetSide = smallerScreenSide * target.NFTHeight / target.NFTWidth;

        float screenRatio = largerScreenSide * 1f / smallerScreenSide;
        float targetRatio = smallerSide * 1f / targetSide;

        // When the screen is more elongated than the target, the target is scaled to fill the
        // screen's smaller side, and otherwise by the screen's aspect ratio.
        if (screenRatio > targetRatio)
        {
            return smallerScreenSide * 1f / targetSide;
        }

        return largerScreenSide * 1f / smallerSide;
    }
}
