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

	/// <summary>The label of a base as the pitch tables show it.</summary>
	public static string ToStringPitch(this BaseIndex value) => value switch
	{
		BaseIndex.First => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBase,
		BaseIndex.Second => global::Pelberia.Baseball.Resources.Core.DataPanel.SecondBase,
		BaseIndex.Third => global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBase,
		_ => global::Pelberia.Baseball.Resources.Core.DataPanel.Home,
	};

	/// <summary>The base of a pickoff attempt filter value: all bases, first, second or third (attempts, outs and errors alike).</summary>
	public static PickoffAttemptsOption ToOption(this Pelberia.Baseball.Model.DataFilters.PickoffAttemptType value) =>
		value == Pelberia.Baseball.Model.DataFilters.PickoffAttemptType.None ? PickoffAttemptsOption.Unknown : (PickoffAttemptsOption)(((int)value - 1) % 4 + 1);
}
