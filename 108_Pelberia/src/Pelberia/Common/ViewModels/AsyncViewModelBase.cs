using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common.ViewModels
{
    public abstract class AsyncViewModelBase : AsyncViewModelBase<object>
    {
    }

    public abstract class AsyncViewModelBase<T> : ViewModelBase<T>, IInitializeAsync
    {
        private bool? _isInitializing;
        private System.Func<System.Threading.Tasks.Task> _task;

        /// <summary>
        /// True only after the flag has been set and cleared. InitializeAsync sets it before
        /// OnInitializeAsync runs and clears it once that completes.
        /// </summary>
        public bool IsInitialized => _isInitializing.HasValue && !_isInitializing.Value;

        protected abstract Task OnInitializeAsync(CancellationToken cancellation = default);

        /// <summary>
        /// Calling this twice runs OnInitializeAsync again; nothing here guards against that.
        /// </summary>
        public async Task InitializeAsync(CancellationToken cancellation = default)
        {
            _isInitializing = true;
            await OnInitializeAsync(cancellation);
            _isInitializing = false;
        }
    }
}
