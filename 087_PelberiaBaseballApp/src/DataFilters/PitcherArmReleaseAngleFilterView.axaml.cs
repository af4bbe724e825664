using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
  public sealed partial class PitcherArmReleaseAngleFilterView : NavigationViewBase<PitcherArmReleaseAngleDataFilterViewModel>
  {
    private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public PitcherArmReleaseAngleFilterView()
    {
      this.InitializeComponent();
    }

  /// <summary>
  /// Static so the XAML item template can reach it through x:Static; names each arm release angle.
  /// </summary>
  public static IValueConverter PitcherArmReleaseAngleName { get; } = new FuncValueConverter<ArmReleaseAngle, string>(value => value.LocalizeByTemplate());
  }
}
