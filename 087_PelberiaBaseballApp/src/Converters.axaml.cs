/*
 * Exposes each converter as a static get-only property, so markup can bind to one shared instance
 * by name. All instances are created once, when the class is first used.
 */
using Avalonia.Data.Converters;
using Pelberia.Baseball.Best;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Helpers;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Client.Data.Common;
using Pelberia.Client.Data.Composition;

namespace Pelberia.Baseball.App;

public partial class Converters {
	/// <summary>
	/// The date-hour format is read from settings only once, at type initialization, so later
	/// changes to the setting do not reach this instance.
	/// </summary>
	public static SGDateTimeConverter CustomShortDate { get; } = new SGDateTimeConverter(Settings.Default.DateHourFormat);
	public static WinLossConverter WinOrLoss { get; } = new WinLossConverter();
	public static DoubleHeaderHeaderCheckConverter DoubleHeaderCheck { get; } = new DoubleHeaderHeaderCheckConverter();
	public static GameFilterOptionsToStringConverter GameFilterOptionsToString { get; } = new GameFilterOptionsToStringConverter();
}
