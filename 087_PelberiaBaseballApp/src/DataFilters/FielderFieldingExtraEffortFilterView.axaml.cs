/*
 * Avalonia view for the extra-effort filter view model that loads its XAML when constructed and
 * shares one static converter across all instances.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderFieldingExtraEffortFilterView : NavigationViewBase<FielderFieldingExtraEffortDataFilterViewModel>
{
   private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

   /// <summary>
   /// Created once per type; nameof(Model) passes the literal text "Model" to the factory.
   /// </summary>
   public static IValueConverter FielderFieldingExtraEffortName { get; } = OptionConverter.Create<FielderResultConverter>(nameof(Model));

   public FielderFieldingExtraEffortFilterView()
   {
      // Loads this class's paired markup; the controls it declares exist only after this call.
      this.InitializeComponent();
   }
}
