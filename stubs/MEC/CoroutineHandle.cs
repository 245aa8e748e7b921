// Stand-in for MEC.CoroutineHandle (More Effective Coroutines): names one coroutine run by Timing.
namespace MEC
{
    /// <summary>
    /// Names one coroutine started by <see cref="Timing.RunCoroutine"/>; the default handle names none.
    /// </summary>
    public struct CoroutineHandle
    {
        internal readonly int Id;

        internal CoroutineHandle(int id)
        {
            Id = id;
        }

        /// <summary>True while the coroutine has neither finished nor been killed.</summary>
        public bool IsRunning => Timing.IsRunning(Id);
    }
}
