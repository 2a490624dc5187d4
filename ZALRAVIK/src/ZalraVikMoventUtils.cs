using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Applies a pose matrix to a transform: the translation as position and the axes as rotation.
/// </summary>
public static class ZalraVikMoventUtils
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void FromMatrix4x4(Transform transform, Matrix4x4 matrix)
    {
        transform.position = GetPosition(matrix);
        transform.rotation = GetRotation(matrix);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Vector3 GetPosition(Matrix4x4 matrix)
    {
        return MathFunctions.PositionFromMatrix(matrix);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Quaternion GetRotation(Matrix4x4 matrix)
    {
        return MathFunctions.QuaternionFromMatrix(matrix);
    }
}
