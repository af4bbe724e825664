/*
 * Reports an attempted operation: success flag, optional exception and HTTP status, and a flag
 * telling the caller to drop local changes. The generic form adds a typed result. All properties
 * are init-only.
 */
using LanvaLix.Editor;
using System;
using System.Net;

namespace Pelberia.Data.Utils
{
    public class AttemptResult
    {
		public bool Success { get; init; }
		public bool DropLocalChanges { get; init; }
        public HttpStatusCode? HttpStatus { get; init; }
		public Exception? Error { get; init; }

		public static AttemptResult Create(
			bool success,
			Exception? error = null,
			HttpStatusCode? httpStatus = null,
			bool dropLocalChanges = false)
			=> new()
			{
				Success = success,
				DropLocalChanges = dropLocalChanges,
                Error = error,
                HttpStatus = httpStatus
			};
    }

	public class AttemptResult<T> : AttemptResult
    {
		public T? Result { get; init; }

		/// <summary>
		/// Shared instance with every property at its default, so Success is false and Result is
		/// default; init-only properties keep it from being changed.
		/// </summary>
		public static readonly AttemptResult<T> Default = new();

		/// <summary>
		/// Hides the base Create so the generic class returns AttemptResult&lt;T&gt;; the result
		/// argument has no default and must be given.
		/// </summary>
		public static new AttemptResult<T> Create(
			bool success,
			T? result,
			Exception? error = null,
			HttpStatusCode? httpStatus = null,
			bool dropLocalChanges = false)
			=> new()
			{
				Success = success,
				DropLocalChanges = dropLocalChanges,
				Result = result,
				Error = error,
				HttpStatus = httpStatus
			};
	}
}
