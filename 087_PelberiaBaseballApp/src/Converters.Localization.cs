/*
 * Gives the converters a localization service, fetched from Splat's locator on first read unless
 * one was set before.
 */
using Splat;
using Pelberia.Baseball.Core.Services;

namespace Pelberia.Baseball.App;

public static partial class Converters
{
	private static ILocalizationService _localizationService;
	internal static ILocalizationService Localization
	{
		get => _localizationService ??= Locator.Current.GetService<ILocalizationService>();
		set => _localizationService = value;
	}

	public static string EmDash { get; } = "—";
}
