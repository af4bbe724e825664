using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BipResultFilterView : NavigationViewBase<BipResultDataFilterViewModel>
{
	/// <summary>
	/// Labels the options in the Safe column, whose header tells apart labels shared with the Out
	/// column, such as Infield. Any value outside the Safe set converts to null, so its checkbox
	/// shows no text.
	/// </summary>
	public static IValueConverter BipSafeResultFilterOptionName { get; } = new FuncValueConverter<BipResultFilterOptionEnum, string>(value =>
	{
		return value switch
		{
			BipResultFilterOptionEnum.SafeInfield => DetailLabels.Infield,
			BipResultFilterOptionEnum.SafeOutfield => DetailLabels.Outfield,
			BipResultFilterOptionEnum.SafePrevIsError => DetailLabels.PreviousError,
			BipResultFilterOptionEnum.SafeLeftSide => DetailLabels.LeftSide,
			BipResultFilterOptionEnum.SafeRightSide => DetailLabels.RightSide,
			_ => null!
		};
	});

	/// <summary>
	/// The Out column's counterpart: only Out values get a label, and anything else converts to
	/// null.
	/// </summary>
	public static IValueConverter BipOutResultFilterOptionName { get; } = new FuncValueConverter<BipResultFilterOptionEnum, string>(value =>
	{
		return value switch
		{
			BipResultFilterOptionEnum.OutInfield => DetailLabels.Infield,
			BipResultFilterOptionEnum.OutOutfield => DetailLabels.Outfield,
			BipResultFilterOptionEnum.OutPitcher => DetailLabels.Pitcher,
			BipResultFilterOptionEnum.OutLeftSide => DetailLabels.LeftSide,
			BipResultFilterOptionEnum.OutRightSide => DetailLabels.RightSide,
			_ => null!
		};
	});

	public BipResultFilterView()
	{
		InitializeComponent();
	}
}
