/*
 * Extension methods that write ILogger entries whose state is a list of key/value tags, with a
 * formatter that returns the message unchanged. System and user logs put an "activity.name" tag of
 * "app.system" or "app.user" ahead of the caller's tags. Analytics logs pass only the caller's
 * tags. Every method returns without logging when the logger is null.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace Pelberia.Infrastructure.Telemetry;

public static class LogExtensions
{
	public static void WriteSystemLog(
		this ILogger logger,
		LogLevel level,
		string message,
		KeyValuePair<string, object?>[]? tags = null)
	{
		WriteCategoryLog(logger, "app.system", level, message, tags);
	}

	public static void WriteUserLog(
		this ILogger logger,
		LogLevel level,
		string message,
		KeyValuePair<string, object?>[]? tags = null)
	{
		WriteCategoryLog(logger, "app.user", level, message, tags);
	}

	public static void WriteAnalyticsLog(
		this ILogger logger,
		LogLevel level,
		string message,
		KeyValuePair<string, object?>[]? tags = null)
	{
		if (logger == null)
		{
			return;
		}

		// Null or empty tags give an empty state list rather than null.
		var state = tags is { Length: > 0 }
			? new List<KeyValuePair<string, object?>>(tags)
			: [];

		// Event id 0 is used here and in WriteCategoryLog, so entries are told apart by their
		// tags, not by id.
		logger.Log(
			level,
			new EventId(0),
			state,
			null,
			(_, _) => message);
	}

	/// <summary>
	/// Logs the exception, using <paramref name="message"/> as the log body, or the exception message when none is given.
	/// </summary>
	public static ILogger EnrichFromException(this ILogger logger, Exception ex, string? message = null, LogLevel level = LogLevel.Error)
	{
		if (logger == null)
		{
			// With a null logger this returns null, so a chained call would need to handle it.
			return null!;
		}

		logger.Log(level, ex, message ?? ex.Message);
		return logger;
	}

	private static void WriteCategoryLog(
		ILogger logger,
		string category,
		LogLevel level,
		string message,
		KeyValuePair<string, object?>[]? tags)
	{
		if (logger == null)
		{
			return;
		}

		// The capacity is the tag count plus one for the category tag, which always comes first.
		var state = new List<KeyValuePair<string, object?>>((tags?.Length ?? 0) + 1)
		{
			new("activity.name", category)
		};

		if (tags is not null)
		{
			state.AddRange(tags);
		}

		logger.Log(
			level,
			new EventId(0),
			state,
			null,
			(_, _) => message);
	}
}
