/*
 * Holds the app's static Avalonia binding converters. Each one wraps a lambda in
 * FuncValueConverter or in the nested FuncParamValueConverter, which also passes the binding's
 * ConverterParameter to the lambda. Every call builds its result from the bound value and the
 * parameter alone, and no state is kept between calls.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Utilities;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Practice;
using System;
using System.Globalization;
using System.Reflection.Metadata;

namespace Pelberia.Baseball.App;

public static partial class Converters
{
	/// <summary>
	/// These are plain static fields, not readonly, so any code can reassign them.
	/// </summary>
	public static double MarginMajorRow = 0.0;

	public static double MarginMinorRow = -7.0;

	/// <summary>
	/// True only for null (the views show a placeholder label while there is no at-bat); a binding
	/// that has not resolved yet (UnsetValue) gives false.
	/// </summary>
	public static readonly IValueConverter NullToTrueBool = new FuncValueConverter<object, bool>((object value) => value == null);

	/// <summary>
	/// A non-null value gives Hidden, and null gives Ghosted.
	/// </summary>
	public static readonly IValueConverter SimpleScenarioPitchDisplayType = new FuncValueConverter<object, PitchDisplayType>((object value) => (value != null) ? PitchDisplayType.Hidden : PitchDisplayType.Ghosted);

	/// <summary>
	/// This uses the value's own Equals, so a boxed enum matches only a parameter of the same enum
	/// type. A null value gives false.
	/// </summary>
	public static IValueConverter ValueEqualsParam { get; } = new FuncValueConverter<object, object, bool>((object value, object parameter) => value != null && value.Equals(parameter));

	/// <summary>
	/// A null value also gives false here, not true.
	/// </summary>
	public static IValueConverter ValueNotEqualsParam { get; } = new FuncValueConverter<object, object, bool>((object value, object parameter) => value != null && !value.Equals(parameter));

	/// <summary>
	/// Convert matches the bound filter against the parameter. ConvertBack ignores the bool and
	/// parses the parameter's text into the QuickSelectFilterType member of that name.
	/// </summary>
	public static IValueConverter FilterVisibilityConverter { get; } = new FuncParamValueConverter<QuickSelectFilterType, object, bool>((QuickSelectFilterType value, object parameter) => value.Equals(parameter), (bool value, object parameter) => (QuickSelectFilterType)Enum.Parse(typeof(QuickSelectFilterType), parameter.ToString()));

	/// <summary>
	/// For true, the parameter's text becomes the left margin: a parameter of "20" gives
	/// Thickness(20,0,0,0). False gives a zero margin.
	/// </summary>
	public static readonly IValueConverter ChangePlayerConverter = new FuncParamValueConverter<bool, object, Thickness>((bool value, object parameter) => value ? new Thickness(double.Parse(parameter.ToString()), 0.0, 0.0, 0.0) : new Thickness(0.0, 0.0, 0.0, 0.0));

	public static readonly IValueConverter PitchDeliveryName = new FuncValueConverter<PitchDeliveryRow, string>(delegate(PitchDeliveryRow value)
	{
		// Any row not listed here shows an empty string.
		return value switch
		{
			PitchDeliveryRow.OVERALL => Pelberia.Baseball.Resources.Core.DataPanel.Overall, 
			PitchDeliveryRow.PitchDelivery => Pelberia.Baseball.Resources.Core.DataPanel.PitchDelivery, 
			PitchDeliveryRow.MoundPosition => Pelberia.Baseball.Resources.Core.DataPanel.MoundPosition, 
			PitchDeliveryRow.SlideStepOrLegKick => Pelberia.Baseball.Resources.Core.DataPanel.SlideStepOrLegKick, 
			PitchDeliveryRow.ArmReleaseAngle => Pelberia.Baseball.Resources.Core.DataPanel.ArmReleaseAngle, 
			_ => string.Empty, 
		};
	});

	/// <summary>
	/// A section view model gives its negated expander height, so 40 becomes -40. Any other value
	/// is cast to PitchDeliveryRowViewModel, and a different type fails that cast.
	/// </summary>
	public static readonly IValueConverter FlagExpanderOrTextPitchPitchDelivery = new FuncValueConverter<object, double>((object v) => (!(v is PitchDeliverySectionViewModel)) ? ((PitchDeliveryRowViewModel)v).SlideStepOrLegKickHeight : (0.0 - ((PitchDeliverySectionViewModel)v).FlegExpanderExpandedHeight));

	/// <summary>
	/// Any value that is not a hitting section, null included, gives 0.
	/// </summary>
	public static readonly IValueConverter FlagExpanderOrTextPitchHitting = new FuncValueConverter<object, double>((object v) => (!(v is PitchHittingSectionViewModel)) ? 0.0 : (0.0 - ((PitchHittingSectionViewModel)v).FlegExpanderExpandedHeight));

	// The fielding views bind the row (FieldingReportResult): a major row reads bold.
	public static readonly IValueConverter TextBoldOrNormalFielding = new FuncValueConverter<FieldingReportResult, FontWeight>(r => r.MyResultType == MajorRowAndSubRow.Total ? FontWeight.Bold : FontWeight.Normal);

	/// <summary>
	/// Only a boxed PickoffAttemptType is mapped. Null or any other type gives Unknown.
	/// </summary>
	public static readonly IValueConverter PickoffAttemptsOptionName = new FuncValueConverter<object, PickoffAttemptsOption>((object v) => (v is PickoffAttemptType) ? ((PickoffAttemptType)v).ToOption() : PickoffAttemptsOption.Unknown);

	/// <summary>
	/// A new ConverterMethods is created for every conversion.
	/// </summary>
	public static readonly IValueConverter ReportPitchTypeName = new FuncValueConverter<ReportPitchType, string>((ReportPitchType value) => new ConverterMethods().FormatReportPitchType(value));

	/// <summary>
	/// Works like FuncValueConverter but also takes the binding parameter, cast to TIn1, in both
	/// directions.
	/// </summary>
	public class FuncParamValueConverter<TIn, TIn1, TOut> : IValueConverter
	{
		private readonly Func<TIn, TIn1, TOut> _convert;

		private readonly Func<TOut, TIn1, TIn>? _convertBack;

		public FuncParamValueConverter(Func<TIn, TIn1, TOut> convert, Func<TOut, TIn1, TIn>? convertBack = null)
		{
			_convert = convert;
			_convertBack = convertBack;
		}

		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// A value of the wrong type, or null when TIn cannot hold null, skips the lambda and
			// yields UnsetValue.
			if (value is TIn || (value == null && TypeUtilities.AcceptsNull(typeof(TIn))))
			{
				return _convert((TIn)value!, (TIn1)parameter!);
			}
			return AvaloniaProperty.UnsetValue;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is TOut || (value == null && TypeUtilities.AcceptsNull(typeof(TOut))))
			{
				// Two-way use needs a convertBack delegate supplied in the constructor.
				return _convertBack!((TOut)value!, (TIn1)parameter!);
			}
			return AvaloniaProperty.UnsetValue;
		}
	}
}
