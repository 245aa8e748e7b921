// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned 3D box.
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box given by its centre and size.</summary>
    [Serializable]
    public struct Bounds
    {
        /// <summary>
        /// center and extents are public fields here, while in Unity they are properties over
        /// private fields.
        /// </summary>
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }
        public Vector3 min
        {
            get => center - extents;
            set => SetMinMax(value, max);
        }
        public Vector3 max
        {
            get => center + extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }

        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }
}
