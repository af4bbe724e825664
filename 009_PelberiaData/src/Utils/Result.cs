/*
 * Defines a success-or-failure result: Success carries a value, Failure carries an exception, and
 * Match, Map and Bind let callers branch or chain without checking IsSuccess.
 */
using System;

namespace Pelberia.Data.Utils;

public abstract record Result<T>(bool IsSuccess)
{
  public bool IsFailure => !IsSuccess;

  public abstract void Match(Action<Exception> onError, Action<T> onSuccess);
  public abstract TResult Match<TResult>(Func<Exception, TResult> onError, Func<T, TResult> onSuccess);

  public abstract Result<TResult> Map<TResult>(Func<T, TResult> mapping);
  public abstract Result<TResult> Bind<TResult>(Func<T, Result<TResult>> binding);
}

/// <summary>
/// Map wraps the mapping's output in a new Success, while Bind returns the binding's own result,
/// which may be a Failure; an exception thrown by either function is not caught.
/// </summary>
public record Success<T>(T Value) : Result<T>(true)
{
	public override void Match(Action<Exception> onError, Action<T> onSuccess) => onSuccess(Value);
	public override TResult Match<TResult>(Func<Exception, TResult> onError, Func<T, TResult> onSuccess) => onSuccess(Value);
	public override Result<TResult> Map<TResult>(Func<T, TResult> mapping) => new Success<TResult>(mapping(Value));
	public override Result<TResult> Bind<TResult>(Func<T, Result<TResult>> binding) => binding(Value);
}

/// <summary>
/// Map and Bind skip the function and pass the same exception on under the new type, so the first
/// failure in a chain is the one that comes out.
/// </summary>
public record Failure<T>(Exception Exception) : Result<T>(false)
{
	public override void Match(Action<Exception> onError, Action<T> onSuccess) => onError(Exception);
	public override TResult Match<TResult>(Func<Exception, TResult> onError, Func<T, TResult> onSuccess) => onError(Exception);
	public override Result<TResult> Map<TResult>(Func<T, TResult> mapping) => new Failure<TResult>(Exception);
	public override Result<TResult> Bind<TResult>(Func<T, Result<TResult>> binding) => new Failure<TResult>(Exception);
}
