using System;
using System.Runtime.CompilerServices;
using Serilog.Events;

namespace Pelberia.Logger
{
	/// <summary>
	/// The logging calls for code that has no source object: the same area, message and caller
	/// fields as the Log* extensions, written with no source.
	/// </summary>
	public static class SynergyLogger
	{
		public static void Error(string area, string message, Exception error = null, object[] args = null, [CallerMemberName] string caller = null)
			=> System.Extensions.Log(null, area, LogEventLevel.Error, error, message, args, caller);

		public static void Warning(string area, Exception error, string message = null, object[] args = null, [CallerMemberName] string caller = null)
			=> System.Extensions.Log(null, area, LogEventLevel.Warning, error, message, args, caller);

		public static string FormatExceptionAsString(Exception error)
			=> error?.ToString() ?? string.Empty;
	}
}
