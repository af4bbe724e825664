/*
 * Creates delegate commands from actions. The overloads differ in whether they take a typed
 * parameter and a can-execute predicate.
 */
using System;

namespace Pelberia.Editor.Mvvm;

public interface IMvvmManager
{
    IDelegateCommand CreateCommand(Action executeMethod);

    IDelegateCommand CreateCommand(Action executeMethod, Func<bool> canExecute);

    IDelegateCommand<T> CreateCommand<T>(Action<T> executeMethod);

    IDelegateCommand<T> CreateCommand<T>(Action<T> executeMethod, Func<T, bool> canExecute);
}
