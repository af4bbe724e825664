using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Splat;
using Pelberia.Common;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// The data filter panel of the multi-game, multi-practice and data panel screens: the filter menu
/// and the editor of the selected filter, routed by <see cref="DataFilterViewModel.Router"/>.
/// </summary>
public sealed partial class DataFilterView : NavigationViewBase<DataFilterViewModel>
{
    /// <summary>
    /// Width of the panel's column while a filter editor is open beside the menu.
    /// </summary>
    private const double EditorColumnWidth = 760;

    private IDisposable _ownerFilter;
    private IDisposable _shown;

    public DataFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The panel edits the data filter of the screen that hosts it (its owner view model: the
    /// multi-game, multi-practice or data panel screen): it takes the filter panel view model of
    /// the owner's mode from the locator, and that view model takes the owner's filter as its
    /// model whenever it changes.
    /// </summary>
    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        _ownerFilter?.Dispose();
        var host = this.GetLogicalAncestors().OfType<UserControl>().FirstOrDefault();
        _ownerFilter = host?.GetObservable(DataContextProperty)
            .OfType<IDataFilterOwnerViewModel>()
            .Select(owner =>
            {
                TakeViewModel(owner.DataFilterMode);
                return owner.WhenAnyValue(o => o.DataFilter);
            })
            .Switch()
            .Subscribe(filter =>
            {
                if (ViewModel is not null && filter is not null)
                    ViewModel.Model = filter;
            });

        // The main window's view host keeps the screens it has shown and hides all but one: the panel of a hidden
        // screen lets go of its filter, so that the filter bus's messages (menu, apply, cancel) are left to the panel
        // of the screen shown, and takes it again when its screen is shown.
        _shown?.Dispose();
        var screen = this.GetLogicalAncestors().OfType<Control>()
            .LastOrDefault(c => c.GetLogicalParent() is Panel panel && panel.GetLogicalParent() is Pelberia.Controls.RoutedViewHost);
        _shown = screen?.GetObservable(IsVisibleProperty).Skip(1).Subscribe(shown =>
        {
            if (ViewModel is not null)
                ViewModel.Model = shown ? (host?.DataContext as IDataFilterOwnerViewModel)?.DataFilter : null;
        });
    }

    private void TakeViewModel(DataFilterMode mode)
    {
        if (ViewModel is not null)
            return;
        var type = mode == DataFilterMode.MultiPractice ? typeof(MultiPracticeDataFilterViewModel) : typeof(MultiGameDataFilterViewModel);
        ViewModel = Locator.Current.GetService(type) as DataFilterViewModel;
        if (ViewModel is IInitializeAsync { IsInitialized: false } initializer)
            _ = initializer.InitializeAsync();
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        _ownerFilter?.Dispose();
        _ownerFilter = null;
        _shown?.Dispose();
        _shown = null;
        // A panel taken off its screen (the screen's view made again) lets go of its filter too, so
        // that the filter bus's messages are left to the panel that replaced it.
        if (ViewModel is not null)
            ViewModel.Model = null;
        base.OnDetachedFromLogicalTree(e);
    }

    /// <summary>
    /// The host of the selected filter's editor; the screens read its IsEmpty to show the
    /// expand button.
    /// </summary>
    public RoutedViewHost RoutedViewHost { get; private set; }

    /// <summary>
    /// The range editors' delete mode is enabled while there is a range to delete.
    /// </summary>
    public static IValueConverter IsDeleteRangeModeEnabled { get; } =
        new FuncValueConverter<int, bool>(count => count > 0);

    /// <summary>
    /// The column holding the panel sizes to the menu alone until a filter is selected.
    /// </summary>
    public static IValueConverter GridColumn1Width { get; } =
        new FuncValueConverter<DataFilterMenuItem, GridLength>(menu =>
            menu == DataFilterMenuItem.None ? GridLength.Auto : new GridLength(EditorColumnWidth));

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        RoutedViewHost = this.FindControl<RoutedViewHost>("routedViewHost");
    }
}
