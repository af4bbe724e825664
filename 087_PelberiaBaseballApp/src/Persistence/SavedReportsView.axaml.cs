namespace Pelberia.Baseball.App.Persistence;

using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Controls.Converters;
using Pelberia.Views;

/// <summary>
/// Saved Reports Tabbed View.
/// </summary>
/// <seealso cref="NavigationViewBase&lt;ISavedReportsViewModel&gt;" />
public sealed partial class SavedReportsView : NavigationViewBase<ISavedReportsViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SavedReportsView" /> class.
    /// </summary>
    public SavedReportsView()
    {
        // Loads the markup, whose bindings can use the static TabIndexConverter, built before any
        // instance: false selects tab 1, true tab 0; back, index 0 gives true, any other false.
        InitializeComponent();
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Gets the tab index converter.
    /// </summary>
    /// <value>
    /// The tab index converter.
    /// </value>
    public static IValueConverter TabIndexConverter { get; } =
        new TwoWayFuncValueConverter<bool, int>(value => !value ? 1 : 0,
            valueBack => valueBack == 0);
}
