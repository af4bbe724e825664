using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Diagnostics;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using DataFilter = Pelberia.Baseball.Resources.Core.DataFilter;
using Pelberia.Views;
namespace Pelberia.Baseball.App.DataFilters;
public sealed partial class LeftRightFilterView : NavigationViewBase<global::Pelberia.Baseball.Core.ViewModels.DataFilters.LeftRightFilterViewModel>
{
   /// <summary>
   /// Referenced from the XAML through x:Static as checkbox labels, so these converters must stay
   /// public static properties. Any Hand other than Left or Right gets an empty label rather than
   /// an error.
   /// </summary>
   public static IValueConverter HandNamePitcher { get; } = new FuncValueConverter<Hand, string>(value => value switch
   {
      Hand.Left => DataFilter.LHP,
      Hand.Right => DataFilter.RHP,
      _ => string.Empty,
   });
   public static IValueConverter HandNameHitter { get; } = new FuncValueConverter<Hand, string>(value => value switch
   {
      Hand.Left => DataFilter.LHH,
      Hand.Right => DataFilter.RHH,
      _ => string.Empty,
   });
   /// <summary>
   /// Each pitcher-versus-hitter pairing maps to its own label; an option not listed here shows an
   /// empty label.
   /// </summary>
   public static IValueConverter HandNameMixedHand { get; } = new FuncValueConverter<HandsMixedOption, string>(value => value switch
   {
      HandsMixedOption.LeftHanderLeftHitter => DataFilter.LHPLHH,
      HandsMixedOption.LeftHanderRightHitter => DataFilter.LHPRHH,
      HandsMixedOption.RightHanderLeftHitter => DataFilter.RHPLHH,
      HandsMixedOption.RightHanderRightHitter => DataFilter.RHPRHH,
      _ => string.Empty,
   });
   public LeftRightFilterView()
   {
      InitializeComponent();
   }
}
