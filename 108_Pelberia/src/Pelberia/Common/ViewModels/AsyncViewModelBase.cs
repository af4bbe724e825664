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
        /// True only after the flag has been set and cleared. Nothing in this class sets it, so a
        /// subclass must do so or this stays false.
        /// </summary>
        public bool IsInitialized => _isInitializing.HasValue && !_isInitializing.Value;

        protected abstract Task OnInitializeAsync(CancellationToken cancellation = default);

        /// <summary>
        /// Calling this twice runs OnInitializeAsync again; nothing here guards against that.
        /// </summary>
        public async Task InitializeAsync(CancellationToken cancellation = default)
        {
            await OnInitializeAsync(cancellation);
        }
    }
}
