/*
 * Loads the filter view's markup and keeps its view model in a static field each time the data
 * context changes, so the static converter can read the game type.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class IntendedPitchZoneFilterView : Pelberia.Views.NavigationViewBase<IntendedPitchZoneDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

  public IntendedPitchZoneFilterView()
  {
    InitializeComponent();
  }

  protected override void OnDataContextChanged(EventArgs e)
  {
    base.OnDataContextChanged(e);
    // Shared by every instance, so the last view to change context wins; a context of another type
    // sets it to null.
    _vm = DataContext as IntendedPitchZoneDataFilterViewModel;
  }

  private static IntendedPitchZoneDataFilterViewModel _vm;
  public static IValueConverter InZoneName { get; }

  public static IValueConverter HideOrShowSwitchPlayerView { get; } = new FuncValueConverter<Hand, bool>(value =>
  {
    // A null _vm makes this comparison false, so only the hand check applies.
    if (_vm?.IsBaseball == false)
      return false;
    return value is Hand.Right or Hand.Left;
  });
}
