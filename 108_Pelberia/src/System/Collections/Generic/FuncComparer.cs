/*
 * Adapts a two-argument comparison delegate to IComparer<T>, so a lambda can drive sorting.
 */
namespace System.Collections.Generic
{
    public sealed class FuncComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _callback;

        public FuncComparer(Func<T, T, int> callback)
        {
            CommonContract.RequiresArgumentNotNull(callback != null, nameof(callback));

            _callback = callback;
        }

        /// <summary>
        /// Returns the delegate's result unchanged; its sign follows the IComparer convention.
        /// </summary>
        public int Compare(T x, T y)
        {
            return _callback(x, y);
        }
    }
}
