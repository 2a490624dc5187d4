/*
 * Places scene objects and the camera from tracked poses given through setTransform, either
 * straight in world space or relative to one shared point-of-view (POV) object. Each instance
 * stores its latest pose matrix and scale ratio, and FixedUpdate applies them through
 * applyTransform only while isRelateActive is set. The POV is a static slot shared by all
 * instances. An object with isPovObject set claims it in Start and again every Update, and it
 * counts only while that flag stays on. The POV object moves the camera and publishes the inverse
 * of its own pose, and every other object is placed against that inverse.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;


/**
 * 计算空间关系和重投影模块：用于计算真实世界坐标系和虚拟场景坐标系之间的关系
 * 核心方法是设置一个POV用于跟踪，然后其他object都参考这个POV计算自己的位置姿态关系
 * 同时支持多POV，多个物品需要跟踪的时候，需要先获取跟踪，然后将POV设置为true
 */
public class ZalraVikBaseObjectMovement : MonoBehaviour
{
    /// <summary>
    /// Cached in Start. This field hides the inherited Component.transform, so applyTransform uses
    /// this cached value.
    /// </summary>
    private UnityEngine.Transform transform;

    /// <summary>
    /// Only the obsolete setTransform overload writes these. applyTransform works from _pose
    /// instead.
    /// </summary>
    public Vector3 RealPosition { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

    public Quaternion RealRotation { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

    /// <summary>
    /// Returns the component already on obj, or adds one, so repeated calls give the same instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ZalraVikBaseObjectMovement get(GameObject obj)
    {
        var movement = obj.GetComponent<ZalraVikBaseObjectMovement>();
        if (movement == null)
        {
            movement = obj.AddComponent<ZalraVikBaseObjectMovement>();
        }
        return movement;
    }

    // Use this for initialization
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        // 获取自己
        transform = GetComponent<Transform>();
        _theCamera = ZalraVikEngine._zalravikTargetManager.gameObject;

        if (isPovObject)
        {
            setPov(this);
        } 
    }

    // Update is called once per frame
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        if (isPovObject)
        {
            // Re-claimed every frame, so when several objects have the flag set, whichever Update
            // runs last holds the slot.
            setPov(this);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void FixedUpdate()
    {
        this.applyTransform();
    }

    /** @deprecated */
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Obsolete]
    public void setTransform(Vector3 position, Quaternion  rotation)
    {
        this.RealPosition = position;
        this.RealRotation = rotation;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setTransform( Matrix4x4 pose, float ratio)
    {
        this._pose = pose;
        this._ratio = ratio;
    }

    private Matrix4x4 _pose;
    private float _ratio;
    public bool isPovObject = false;
    public bool isRelateActive = false;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void applyTransform()
    {
        if(!isRelateActive)
        {
            return;
        }
        if (hasPov())
        {
            // Example: a non-POV object whose pose equals the POV's pose gets _povTransition *
            // _pose = identity, so it lands exactly on the POV's world transform.
            if(isPov(this))
            {
                // Stored in a static field. Other objects read whichever inverse the POV last
                // wrote, so any that run before it in a step use the previous one.
                _povTransition = _pose.inverse;
                // 自己是pov, 那么获得的就是相机的相对位置
                ZalraVikMoventUtils.FromMatrix4x4(_theCamera.transform, transform.localToWorldMatrix * _povTransition);
            }
            else
            {
                // get pov transition: get position-> 是右乘
                ZalraVikMoventUtils.FromMatrix4x4(transform, _pov.transform.localToWorldMatrix * (_povTransition * _pose));
            }
        }
        else
        {
            // Without a POV the pose is taken as world space and only its translation is scaled.
            // For example, translation (2, 4, 0) with ratio 0.5 gives position (1, 2, 0). The POV
            // branches ignore _ratio.
            transform.position = ZalraVikMoventUtils.GetPosition(_pose) * _ratio;
            transform.rotation = ZalraVikMoventUtils.GetRotation(_pose);
        }
    }

    private static ZalraVikBaseObjectMovement _pov;
    private static Matrix4x4 _povTransition = Matrix4x4.identity;
    /// <summary>
    /// Shared by all instances, and every Start writes the same target manager object here.
    /// </summary>
    private static GameObject _theCamera;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void setPov(ZalraVikBaseObjectMovement movement)
    {
        _pov = movement;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool hasPov()
    {
        // A POV whose flag was switched off no longer counts.
        return _pov != null && _pov.isPovObject;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool isPov(ZalraVikBaseObjectMovement movement)
    {
        return movement == _pov && _pov.isPovObject;
    }
}
