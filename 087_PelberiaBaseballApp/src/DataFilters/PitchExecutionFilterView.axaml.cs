/*
 * Loads its XAML layout on construction and offers one shared converter that turns PitchExecution
 * values into localized text for a navigation view that filters data by pitch execution.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Controls;
using Pelberia.Views;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchExecutionFilterView : NavigationViewBase<PitchExecutionDataFilterViewModel>
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public PitchExecutionFilterView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// One static instance serves every binding that references it; each value is passed to the
	/// localization helper.
	/// </summary>
	public static readonly IValueConverter Converter = new FuncValueConverter<PitchExecution, string>(value => Converters.Localization.Localize(value));
}
