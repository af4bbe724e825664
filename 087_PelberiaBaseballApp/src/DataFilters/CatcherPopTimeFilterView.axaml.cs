/*
 * Code-behind for a navigation view over a catcher pop time filter view model: it loads its XAML,
 * takes focus when pressed, and exposes a static converter that renders a TimeSpan as text for
 * "Min" or "Max" bindings.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Controls.Converters;
using Pelberia.Views;
using System;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class CatcherPopTimeFilterView : NavigationViewBase<CatcherPopTimeDataFilterViewModel>
	{
		private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

		public CatcherPopTimeFilterView()
		{
			InitializeComponent();
		}

		private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
		{
			// Moves keyboard focus to the view itself, taking it away from any child that held it.
			Focus();
		}

		public static IValueConverter TimeSpanToSecondsTextConverter { get; } = new FuncValueParameterConverter<TimeSpan, string, string>((value, param) =>
		{
			// A zero span shows "--" and never reaches either formatter.
			if (value == TimeSpan.Zero)
			{
				return "--";
			}

			// Any other parameter, null included, throws, so each binding must pass exactly "Min"
			// or "Max".
			return param switch
			{
				"Min" => CatcherPopTimeFilter.FormatMin(value),
				"Max" => CatcherPopTimeFilter.FormatMax(value),
				_ => throw new NotSupportedException<string>(param),
			};
		});
	}
}
