using System;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App;

/// <summary>
/// Localizes an enum value through the Enumerations resources, whose keys follow the template
/// "{enum type}_{value}" (e.g. "PitchResult_Ball"); a value without a resource shows its own name.
/// </summary>
internal static class ConvertersExtensions
{
	public static string LocalizeByTemplate(this Enum value) =>
		Lookup(value, value.ToString());

	/// <summary>Keys the lookup by the value's number read as <typeparamref name="TKey"/> (e.g. "AtBatResult_12").</summary>
	public static string LocalizeByTemplate<TKey>(this Enum value) =>
		Lookup(value, Convert.ChangeType(value, typeof(TKey)).ToString());

	private static string Lookup(Enum value, string key) =>
		Enumerations.ResourceManager.GetString($"{value.GetType().Name}_{key}", Enumerations.Culture) ?? value.ToString();
}
