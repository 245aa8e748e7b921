// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a plain 4x4 matrix value (only identity is used).
namespace UnityEngine
{
    /// <summary>Row-column fields as Unity names them.</summary>
    public struct Matrix4x4
    {
        public float m00, m11, m22, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
    }
}
