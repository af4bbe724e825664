/*
 * Adds to the message box service a stream of view models to display.
 */
namespace Pelberia.Common
{
    using System;

    public interface IMessageBoxServiceInternal: IMessageBoxService
    {
        IObservable<IMessageBoxViewModel> ShowMessageBoxView { get; }
    }
}
