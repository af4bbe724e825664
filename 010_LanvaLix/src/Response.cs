/*
 * Carries a failure flag and error list for API calls; Response<T> adds a typed result, and the
 * extension methods append errors and return the same typed response for chaining.
 */
using System.Collections.Generic;

namespace LanvaLix
{
	public class Response<T> : Response
	{
		public Response()
		{ }

		public Response(T result)
		{
			this.Result = result;
		}

		/// <summary>
		/// Passes on the failure flag and the same error list object but no result, so a response
		/// can be rewrapped under another result type.
		/// </summary>
		public Response(Response source) : base(source.Errors)
		{
			this.Failed = source.Failed;
		}

		public T Result { get; set; }
	}

	public class Response
	{
		public Response() : this(new List<string>()) { }
		public Response(List<string> errors) { this.Errors = errors; }

		public bool Failed { get; set; }
		public List<string> Errors { get; set; }
	}

	public static class ResponseExtensions
	{
		public static T WithErrors<T>(this T response, IEnumerable<string> errors) where T : Response
		{
			response.Errors.AddRange(errors);
			return response;
		}

		public static T WithErrors<T>(this T response, params string[] errors) where T : Response
		{
			response.Errors.AddRange(errors);
			return response;
		}
	}
}
