/*
 * Wraps a command so that it first asks for confirmation. If the answer is true, it runs the
 * command and passes on its results. If the answer is false, it completes without producing
 * values. The wrapper uses the same CanExecute as the inner command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace ReactiveUI;

public static class ReactiveExtensions
{
	public static ReactiveCommand<TParam, TResult> AddConfirmation<TParam, TResult>(this ReactiveCommandBase<TParam, TResult> command, Func<TParam, Task<bool>> confirmation)
	{
		return ReactiveCommand.CreateFromObservable(
			(TParam param) =>
				Observable.Create<TResult>(async (observer, ct) =>
	              {
	                 var result = await confirmation(param);
	            
	                 if (result)
		                 return command.Execute(param).Subscribe(observer);
	            
	                 // A refused confirmation still completes, so callers waiting on the command
	                 // are not left hanging.
	                 observer.OnCompleted();
	                 return Disposable.Empty;
               }),
        command.CanExecute);
	}
}
