/*
 * Hosts a named grid of deleted edits, takes its view model as data context, registers itself with
 * the app action service, and scrolls the grid to a row whenever the view model raises
 * ScrollIntoView.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using Pelberia.Controls.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Views.Panels.DeletedEdits;

public partial class DeletedEditsPane : DockPane, IAppActionTarget, IDockPaneSupportsActivation
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public DeletedEditsPane()
    {
        InitializeComponent();
        DockPaneType = DockPaneType.DeletedEditsPane;
    }

    public DeletedEditsPane(
        DeletedEditsPaneViewModel paneViewModel,
        IAppActionService appActionService)
        : this()
    {
        // In the designer, only the XAML and pane type from the parameterless constructor apply.
        if (Design.IsDesignMode)
            return;

        // PaneViewModel is assigned before DataContext, so the DataContext change handler already
        // sees it.
        DataContext = PaneViewModel = paneViewModel;
        appActionService.Register(this);
    }

    public DeletedEditsPaneViewModel PaneViewModel { get; }

    private GridView? DeletedEditsGridView => this.FindControl<GridView>("DeletedEditsGridView");

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Unsubscribing before subscribing keeps one handler attached if the same view model is
        // set again.
        if (PaneViewModel != null)
            PaneViewModel.ScrollIntoView -= PaneViewModelOnScrollIntoView;
        if (DataContext is DeletedEditsPaneViewModel vm)
            vm.ScrollIntoView += PaneViewModelOnScrollIntoView;
    }

    private void PaneViewModelOnScrollIntoView(DeletedEditRowViewModel row)
    {
        // Posting at Background priority defers the scroll until higher-priority UI work has run;
        // a missing grid makes it a no-op.
        Dispatcher.UIThread.Post(() => DeletedEditsGridView?.ScrollIntoView(row, null), DispatcherPriority.Background);
    }
}
