/*
 * Helpers for running and combining commands. ExecuteIfCan guards a synchronous run. The
 * ExecuteAsync overloads record and log the caller's member, file and line, then await the command
 * according to its kind. CanExecuteObservable turns CanExecuteChanged into an Rx stream. The
 * before-action and after-action methods wrap an existing command in a new one that shares its
 * predicate and runs an extra action around it.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Serilog;


namespace Pelberia.Editor.Mvvm;

// ReSharper disable MethodSupportsCancellation
public static class CommandExtensions
{
    public static bool ExecuteIfCan(this ICommand cmd, object? parameter = null)
    {
        if (cmd.CanExecute(parameter))
        {
            cmd.Execute(parameter);
            return true;
        }

        return false;
    }

    public static Task ExecuteAsync(this ICommand cmd,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
    {
        // Passes Unit.Default with hasParameter false, so only the IAsyncCommand case or the
        // parameterless reactive case can match.
        return ExecuteAsyncCore<Unit>(cmd, false, Unit.Default, memberName, sourceFilePath, sourceLineNumber);
    }

    public static Task ExecuteAsync<TParam>(this ICommand cmd, TParam parameter,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0)
    {
        return ExecuteAsyncCore(cmd, true, parameter, memberName, sourceFilePath, sourceLineNumber);
    }

    private static async Task ExecuteAsyncCore<TParam>(this ICommand cmd,
        bool hasParameter,
        TParam parameter,
        string memberName,
        string sourceFilePath,
        int sourceLineNumber)
    {
        Log.Verbose("Executing command {Command} from {SourceFilePath}:{SourceLineNumber}", memberName,
            Path.GetFileName(sourceFilePath), sourceLineNumber);

        // Cases are tried in order, and each one depends on hasParameter. An IAsyncCommand is
        // accepted only without a parameter, and a parameter requires IReactiveCommand<TParam,
        // Unit> with that exact TParam. For example, ExecuteAsync(cmd, 5) on a
        // ReactiveCommand<int, Unit> matches the second case. A plain Command, or an IAsyncCommand
        // given a parameter, throws.
        switch (cmd)
        {
            case IAsyncCommand asyncCmd when !hasParameter:
                await asyncCmd.ExecuteAsync();
                break;
            case IReactiveCommand<TParam, Unit> reactiveCmd when hasParameter:
                await reactiveCmd.Execute(parameter).ToTask();
                break;
            case IReactiveCommand<Unit, Unit> voidCmd when !hasParameter:
                await voidCmd.Execute().ToTask();
                break;
            default:
                throw new ArgumentException("Parameter cmd has to be IAsyncCommand or IReactiveCommand.");
        }
    }

    public static IObservable<Unit> CanExecuteObservable(this ICommand cmd)
    {
        // Emits Unit on each CanExecuteChanged and carries no current value or initial emission.
        // The handler is attached for each subscription and detached when that subscription is
        // disposed.
        return Observable
            .FromEventPattern(h => cmd.CanExecuteChanged += h, h => cmd.CanExecuteChanged -= h)
            .Select(p => Unit.Default);
    }

    public static ICommand CreateCommandWithAfterAction<T>(this ICommand fromCommand, IMvvmManager mvvmManager,
        Action? afterAction)
    {
        // afterAction runs once Execute returns. For a command that does not wait, such as
        // AsyncCommand, that can happen before its work finishes. If Execute throws, afterAction
        // is skipped. The predicate receives the same parameter.
        return mvvmManager.CreateCommand<T>(param =>
        {
            fromCommand.Execute(param);
            afterAction?.Invoke();
        }, param => fromCommand.CanExecute(param));
    }

    public static ICommand CreateCommandWithAfterAction(this ICommand fromCommand, IMvvmManager mvvmManager,
        Action? afterAction)
    {
        // Uses object as the parameter type, so any parameter is passed through unchanged.
        return CreateCommandWithAfterAction<object>(fromCommand, mvvmManager, afterAction);
    }

    public static IAsyncCommand CreateAsyncCommandWithAfterAction(this IAsyncCommand fromCommand, Action? afterAction)
    {
        // Awaits the wrapped command before running afterAction, so the action sees the finished
        // work. CanExecute is always queried with null.
        return new AsyncCommand(async () =>
        {
            await fromCommand.ExecuteAsync();
            afterAction?.Invoke();
        }, () => fromCommand.CanExecute(null));
    }

    public static ICommand CreateCommandWithBeforeAction<T>(this ICommand fromCommand, IMvvmManager mvvmManager,
        Action? beforeAction)
    {
        // beforeAction runs first. If it throws, the wrapped command is not executed.
        return mvvmManager.CreateCommand<T>(param =>
        {
            beforeAction?.Invoke();
            fromCommand.Execute(param);
        }, param => fromCommand.CanExecute(param));
    }

    public static ICommand CreateCommandWithBeforeAction(this ICommand fromCommand, IMvvmManager mvvmManager,
        Action? beforeAction)
    {
        return CreateCommandWithBeforeAction<object>(fromCommand, mvvmManager, beforeAction);
    }

    public static IAsyncCommand CreateAsyncCommandWithBeforeAction(this IAsyncCommand fromCommand, Action? beforeAction)
    {
        // Same order as the synchronous version, but the wrapped command is awaited, so a failure
        // surfaces to whoever awaits this command.
        return new AsyncCommand(async () =>
        {
            beforeAction?.Invoke();
            await fromCommand.ExecuteAsync();
        }, () => fromCommand.CanExecute(null));
    }
}
