// Stand-in for MEC's CancelWith extension (More Effective Coroutines): ends a coroutine with its object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// <c>CancelWith</c>: the coroutine ends once the given object is destroyed or inactive.
    /// </summary>
    public static class CancelWithExtensions
    {
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            return new CancelWithEnumerator(coroutine, gameObject);
        }
    }

    /// <summary>
    /// Wraps a coroutine; stops stepping it when its object is gone. Timing also checks
    /// <see cref="IsCancelled"/> every frame so a waiting coroutine ends without being stepped.
    /// </summary>
    internal sealed class CancelWithEnumerator : IEnumerator<float>
    {
        private readonly IEnumerator<float> _inner;
        private readonly GameObject _gameObject;

        public CancelWithEnumerator(IEnumerator<float> inner, GameObject gameObject)
        {
            _inner = inner;
            _gameObject = gameObject;
        }

        public bool IsCancelled => _gameObject == null || !_gameObject.activeInHierarchy
            || (_inner is CancelWithEnumerator inner && inner.IsCancelled);

        public float Current => _inner.Current;

        object IEnumerator.Current => _inner.Current;

        public bool MoveNext()
        {
            return !IsCancelled && _inner.MoveNext();
        }

        public void Reset()
        {
            _inner.Reset();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
