using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Pose helpers for the native side's matrices: 16 floats in column order, right-handed.
/// </summary>
public static class MathFunctions
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Matrix4x4 MatrixFromFloatArray(float[] values)
    {
        Matrix4x4 matrix = new Matrix4x4();
        // Unity's single index is column order too: [4 * column + row].
        for (int i = 0; i < 16; i++)
            matrix[i] = values[i];
        return matrix;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static float[] FloatArrayFormMatirx(Matrix4x4 matrix)
    {
        float[] values = new float[16];
        for (int i = 0; i < 16; i++)
            values[i] = matrix[i];
        return values;
    }

    /// <summary>
    /// Flips z on both sides of the pose, which negates row 2 and column 2 (element [2,2] keeps its
    /// sign), turning a right-handed pose into Unity's left-handed one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Matrix4x4 LHMatrixFromRHMatrix(Matrix4x4 rhm)
    {
        Matrix4x4 flipZ = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
        return flipZ * rhm * flipZ;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Vector3 PositionFromMatrix(Matrix4x4 m)
    {
        return new Vector3(m[0, 3], m[1, 3], m[2, 3]);
    }

    /// <summary>
    /// The rotation that points forward along column 2 with column 1 as up; a matrix without a
    /// forward axis gives identity.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Vector3 forward = new Vector3(m[0, 2], m[1, 2], m[2, 2]);
        if (forward == Vector3.zero)
            return Quaternion.identity;
        return Quaternion.LookRotation(forward, new Vector3(m[0, 1], m[1, 1], m[2, 1]));
    }
}
