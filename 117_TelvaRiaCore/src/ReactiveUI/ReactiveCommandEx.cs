/*
 * Builds a command whose action is empty, so executing it only raises the command's own execution
 * and canExecute notifications.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public static class ReactiveCommandEx
    {
        public static ReactiveCommand<Unit, Unit> CreateEmpty(IObservable<bool> canExecute)
        {
            return ReactiveCommand.Create(() => { }, canExecute);
        }
    }
}
