/*
 * Connects a search panel view model to the filter buttons of this search bar through a flyout
 * coordinator. Connect stores the panel, gives it a delegate that builds column filters from the
 * column provider, and attaches a new coordinator to the button group. Coordinator callbacks are
 * posted to the UI thread at background priority. Disconnect, which Connect and Dispose both call
 * first, clears that delegate and disposes the coordinator.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Pelberia.Editor.View.Controls.SearchPanelFilters;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Controls;

public partial class EditViewSearchBar : UserControl, IDisposable
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    private bool _disposed;
    private SearchPanelFilterFlyoutCoordinator? _flyoutCoordinator;
    private IEditViewSearchPanelViewModel? _panel;

    private readonly SearchPanelFilterButtonGroup SearchPanelFilterButtonGroup;

    public EditViewSearchBar()
    {
        InitializeComponent();
        // The lookup only works after InitializeComponent has loaded the XAML, and it relies on
        // that XAML naming an element exactly this.
        SearchPanelFilterButtonGroup = this.FindControl<SearchPanelFilterButtonGroup>("SearchPanelFilterButtonGroup")!;
    }

    public SearchPanelFilterButtonGroup FilterButtonGroup => SearchPanelFilterButtonGroup;

    public void Connect(
        IEditViewSearchPanelViewModel panel,
        ISearchPanelFilterColumnProvider columnProvider)
    {
        ArgumentNullException.ThrowIfNull(panel);
        ArgumentNullException.ThrowIfNull(columnProvider);

        // Clears the earlier panel's delegate and disposes the earlier coordinator before
        // rebinding.
        Disconnect();

        _panel = panel;
        panel.MaterializeSearchPanelColumnFilters = () => SearchPanelFilterColumnProviderExtensions.MaterializeSearchPanelColumnFilters(columnProvider);

        ConnectSearchPanelFilters(
            columnProvider,
            () => panel.SearchPanelFilterManage,
            SafeInvoke);
    }

    public void Disconnect()
    {
        if (_panel is not null)
        {
            _panel.MaterializeSearchPanelColumnFilters = null;
            _panel = null;
        }

        DisconnectSearchPanelFilters();
    }

    public void ConnectSearchPanelFilters(
        ISearchPanelFilterColumnProvider columnProvider,
        Func<SearchPanelFilterManageViewModel?> getManageViewModel,
        Action<Action> safeInvoke)
    {
        // Keeps at most one coordinator attached to the button group.
        DisconnectSearchPanelFilters();
        _flyoutCoordinator = new SearchPanelFilterFlyoutCoordinator(
            columnProvider,
            getManageViewModel,
            safeInvoke);
        _flyoutCoordinator.Attach(SearchPanelFilterButtonGroup);
    }

    public void DisconnectSearchPanelFilters()
    {
        _flyoutCoordinator?.Dispose();
        _flyoutCoordinator = null;
    }

    /// <summary>
    /// The action is queued and runs after this returns, not inline.
    /// </summary>
    private static void SafeInvoke(Action action) =>
        global::Avalonia.Threading.Dispatcher.UIThread.Post(action, global::Avalonia.Threading.DispatcherPriority.Background);

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            Disconnect();
        }

        // Set even when disposing is false, so any later Dispose call returns early.
        _disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
