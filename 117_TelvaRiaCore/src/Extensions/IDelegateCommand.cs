/*
 * Extends ICommand so callers can raise CanExecuteChanged on demand.
 */
using System.Windows.Input;

namespace TelvaRia.Core.Extensions;

public interface IDelegateCommand : ICommand
{
    void RaiseCanExecuteChanged();
}
