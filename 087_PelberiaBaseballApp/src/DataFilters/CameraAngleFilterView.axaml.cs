/*
 * Code-behind for the camera angle filter view. It loads the view's markup and exposes static
 * converters that the markup binds through to show filter modes, camera angle names and the pitch
 * total.
 */
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public partial class CameraAngleFilterView : NavigationViewBase<CameraAngleFilterViewModel>
{
	/// <summary>
	/// One shared instance serves every binding in the view.
	/// </summary>
	public static CameraAngleFilterModeConverter CameraAngleFilterModeConverter { get; } = new();

	/// <summary>
	/// Each item binds its Model, the camera angle, here.
	/// </summary>
	public static IValueConverter CameraAngleFilterNameConverter { get; } = new FuncValueConverter<VideoCameraAngle, string>(angle => new CameraAngleFilterViewModel.CameraAngleFilterItem(angle).FacetName());

	/// <summary>
	/// A count of 12 gives the localized total-pitches label followed by ": 12".
	/// </summary>
	public static IValueConverter TotalCountConverter { get; } = new FuncValueConverter<int, string>(i => string.Format($"{Master.TotalPitches}: {i}"));

	public CameraAngleFilterView()
		=> InitializeComponent();

	/// <summary>
	/// Loads the markup that belongs to this view and builds its controls, so the constructor must
	/// call it first.
	/// </summary>
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}
