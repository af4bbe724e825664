/*
 * Extension helpers for tasks and cancellation tokens, where a null nullable token means no
 * cancellation. The token overloads of WhenCancelled, Delay, WhenAny and WhenAll serve
 * SelectWithWindow, which starts one task per item with a cap on how many run at once. A
 * background loop passes each finished item to an optional sweep callback in start order, and
 * cancellation or stopWhen makes it return early.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Extensions
{
	public static class TaskExtensions
	{
		/// <summary>
		/// Ignore errors in background tasks.
		/// <para>You can use it to avoid <c>Unobserved task exception</c> event but keep in mind that you can easily lose data and no error message will be present.</para>
		/// </summary>
		/// <param name="task">Background task</param>
		public static void IgnoreException(this Task task)
		{
			// Reading Exception marks the fault as observed, so it does not reach
			// TaskScheduler.UnobservedTaskException.
			task.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
		}

		public static void CatchException(this Task task, Action<Exception> onError = null)
		{
			task.ContinueWith(t => onError?.Invoke(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
		}

		public static async Task<T> IgnoreCancel<T>(this Task<T> task)
		{
			try
			{
				return await task.ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				// Only cancellation is swallowed and yields default(T), such as null or 0; other
				// faults still propagate.
				return default;
			}
		}

		public static async Task WhenCancelled(this CancellationToken token)
			=> await new CancellationToken?(token).WhenCancelled();

		public static async Task WhenCancelled(this CancellationToken? token)
		{
			// With no token the returned task completes at once rather than waiting forever.
			if (!token.HasValue)
				return;

			var tcs = new TaskCompletionSource<bool>();
			// The source is passed as callback state; if the token is already cancelled, Register
			// runs the callback at once, and if it is never cancelled this task never completes.
			token.Value.Register(x => ((TaskCompletionSource<bool>)x).SetResult(true), tcs);
			await tcs.Task;
		}

		public static async Task Delay(this CancellationToken token, int delay)
			=> await Task.Delay(delay, token);

		public static async Task Delay(this CancellationToken? token, int delay)
		{
			if (token.HasValue)
				await Task.Delay(delay, token.Value);
			else
				await Task.Delay(delay);
		}

		public static async Task WhenAny(this CancellationToken? token, params Task[] tasks)
		{
			if (token.HasValue)
			{
				var tcs = new TaskCompletionSource<bool>();
				// Disposing the registration after WhenAny returns keeps the callback from firing
				// later.
				using (token.Value.Register(x => ((TaskCompletionSource<bool>)x).SetResult(true), tcs))
					await Task.WhenAny(tasks.Concat(new Task[] { tcs.Task }));
			}
			else
				await Task.WhenAny(tasks);
		}

		public static async Task WhenAll(this CancellationToken? token, params Task[] tasks)
		{
			// Faults in the tasks are not rethrown here, because only WhenAny is awaited.
			if (token.HasValue)
				await Task.WhenAny(Task.WhenAll(tasks), token.WhenCancelled());
			else
				await Task.WhenAll(tasks);
		}

		public static async Task SelectWithWindow<T>(this IEnumerable<T> tasks, Func<T, Task> select, Func<T, Task> sweep = null, int window = 25, CancellationToken? token = null, Func<bool> stopWhen = null)
		{
			var cancelled = new Func<bool>(() => (token?.IsCancellationRequested ?? false) || (stopWhen?.Invoke() ?? false));
			var running = new List<(Task task, T value, int index)>();
			var done = new ConcurrentQueue<(Task task, T value, int index)>();
			var complete = false;
			var oldest = 0;
			var index = 0;
			var whenCancel = token.WhenCancelled();

			var finalize = new Action(() =>
			{
				if (cancelled())
					return;

				running.RemoveAll(x => x.task.IsCompleted);
				// oldest is the smallest index still running, or the next index to assign when
				// nothing runs.
				oldest = running.Any() ? running.Min(x => x.index) : index;
			});

			var sweepAll = Task.Run(async () =>
			{
				if (sweep == null)
					return;

				var final = false;
				while (!cancelled())
				{
					if (done.TryDequeue(out var value))
					{
						// Awaiting each task before its sweep keeps sweeps in start order, and a
						// fault here ends the sweep loop.
						await value.task;
						if (cancelled())
							break;

						await sweep(value.value);
						if (cancelled())
							break;
					}
					else
					{
						if (cancelled())
							break;

						if (final)
							break;

						if (complete)
							final = true;

						await token.Delay(100);
					}
				}
			});

			var runningTasks = new Func<Task[]>(() => running.Select(x => x.task).ToArray());
			// Waits while more than window tasks run or the oldest lags too far: with window 25,
			// index 30 and oldest 4, 4 < 5, so it waits.
			var wait = new Func<bool>(() => running.Any() && (complete || running.Count > window || oldest < index - window));
			foreach (var i in tasks)
			{
				if (cancelled())
					return;

				var task = select(i);
				var value = (task, i, index++);
				running.Add(value);
				done.Enqueue(value);

				while (wait())
				{
					await token.WhenAny(runningTasks());
					if (cancelled())
						return;

					finalize();
				}
			}

			await token.WhenAll(runningTasks());
			if (cancelled())
				return;

			finalize();
			// Set only after every task has finished, so the sweep loop can exit once the queue
			// drains.
			complete = true;
			await sweepAll;
		}
	}
}
