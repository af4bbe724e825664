/*
 * Code-behind for a navigation view bound to a MultiplePlayersFilterViewModel: the constructor
 * loads the view's markup, and two static converters turn a PlayerFilterType into display text for
 * bindings, with any type not matched in the change-button switch, Batter included, falling back
 * to the batter text.
 */
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class MultiplePlayersFilterView : NavigationViewBase<MultiplePlayersFilterViewModel>
{
    /// <summary>
    /// Populates this instance from its paired XAML markup through AvaloniaXamlLoader.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>The change button's text for the filter's player type.</summary>
    public static IValueConverter ChangePlayerText { get; } = new FuncValueConverter<PlayerFilterType, string>(t => t switch
    {
        PlayerFilterType.Pitcher => Master.ChangePitcher,
        PlayerFilterType.Fielder => Master.ChangeFielder,
        PlayerFilterType.Baserunner => Master.ChangeBaseRunner,
        PlayerFilterType.Catcher => Master.ChangeCatcher,
        _ => Master.ChangeBatter,
    });

    /// <summary>The localized name of the filter's player type.</summary>
    public static IValueConverter PlayerTypeText { get; } = new FuncValueConverter<PlayerFilterType, string>(t => t.LocalizeByTemplate());

    public MultiplePlayersFilterView()
    {
        // Runs first in the constructor so the controls declared in markup exist before bindings
        // or navigation use the view.
        InitializeComponent();
    }
}
