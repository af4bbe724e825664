/*
 * Gives a class a short log source label; GetAbbr checks base classes too and returns null when
 * none is found.
 */
using System;
using System.Reflection;

namespace Pelberia.Logger
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class LogAbbrAttribute : Attribute
	{
		public LogAbbrAttribute(string abbr)
		{
			Abbr = abbr;
		}

		public string Abbr { get; }

		internal static string GetAbbr(Type type) => type?.GetCustomAttribute<LogAbbrAttribute>(true)?.Abbr;
	}
}
