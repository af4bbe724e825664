/*
 * Builds a MessageBoxViewModel from a header, text and ordered buttons; the service uses it to
 * create each message box.
 */
using System.Collections.Generic;

namespace Pelberia.Common;

public class MessageBoxViewModelFactory : IMessageBoxViewModelFactory
{
    #region IMessageBoxViewModelFactory

    public IMessageBoxViewModel GetViewModel(string header, string text, IReadOnlyCollection<CustomMessageBoxButton> buttons)
    {
        return new MessageBoxViewModel(header, text, buttons);
    }

    #endregion IMessageBoxViewModelFactory
}
