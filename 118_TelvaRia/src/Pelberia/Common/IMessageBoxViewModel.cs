namespace Pelberia.Common
{
    using System;

    /// <summary>
    /// The message box dialog: its result is the value of the button pressed (null when closed
    /// without one); the service disposes it once the result arrives.
    /// </summary>
    public interface IMessageBoxViewModel : IModalViewModelBase<bool?>, IDisposable
    {
    }
}
