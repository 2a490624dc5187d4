using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Sits on the engine's object and keeps the scene's targets, so the engine, the cameras and the
/// content can ask which one the camera sees. FindTargets runs again after cloud targets load.
/// </summary>
public class ZalraVikTargetManager : MonoBehaviour
{
    private ZalraVikTarget[] targets = new ZalraVikTarget[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        FindTargets();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FindTargets()
    {
        targets = (ZalraVikTarget[])FindObjectsOfType(typeof(ZalraVikTarget));
    }

    /// <summary>
    /// The first visible target, or null; destroyed targets are skipped.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZalraVikTarget GetVisibleTarget()
    {
        foreach (ZalraVikTarget target in targets)
        {
            if (target != null && target.Visible)
                return target;
        }
        return null;
    }
}
