using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
  public sealed partial class PitcherArmReleaseAngleFilterView : NavigationViewBase<PitcherArmReleaseAngleDataFilterViewModel>
  {
    public PitcherArmReleaseAngleFilterView()
    {
      this.InitializeComponent();
    }

  /// <summary>
  /// Static so the XAML item template can reach it through x:Static; other types reach Fields.Name
  /// as null.
  /// </summary>
  public static IValueConverter PitcherArmReleaseAngleName { get; } = new FuncValueConverter<object, string>(target => Fields.Name(target as PitcherArmReleaseAngleDataFilterSetViewModel)); 
  }
}
