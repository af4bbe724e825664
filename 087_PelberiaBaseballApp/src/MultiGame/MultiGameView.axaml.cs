/*
 * Loads its XAML markup when constructed and exposes a static converter that combines two boolean
 * inputs into one result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.MultiGame;
public sealed partial class MultiGameView : NavigationViewBase<IMultiGameViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MultiGameView()
    {
        InitializeComponent();
    }

    public static IMultiValueConverter IsExpandButtonVisibleConverter { get; } =
        new FuncMultiValueConverter<bool, bool>(static values =>
        {
            var array = values.ToArray();
            // False only when the first value is true and the second false: (true, false) gives
            // false, while (false, anything) or (anything, true) gives true.
            return !array[0] || array[1];
        });
}
