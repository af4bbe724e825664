/*
 * Builds a message box view model from a header, text and read-only button collection.
 */
namespace Pelberia.Common
{
    using System.Collections.Generic;

    public interface IMessageBoxViewModelFactory
    {
        IMessageBoxViewModel GetViewModel(string header, string text, IReadOnlyCollection<CustomMessageBoxButton> buttons);
    }
}
