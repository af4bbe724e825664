/*
 * Modal view models that take a parameter; the generic form also gives its result as an observable
 * and as an awaitable task.
 */
namespace Pelberia.Common
{
    using System;
    using System.Threading.Tasks;

    public interface IModalViewModelBase : IRoutableViewModelWithParameter
    {
        Task WaitOnCloseAsync();
    }

    public interface IModalViewModelBase<TResult> : IModalViewModelBase
    {
        IObservable<TResult> Result { get; }

        Task<TResult> WaitOnResultAsync();
    }
}
