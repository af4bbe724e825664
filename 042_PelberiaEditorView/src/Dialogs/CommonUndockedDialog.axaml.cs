using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using System;

namespace Pelberia.Editor.View.Dialogs;

public partial class CommonUndockedDialog : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    // The pane group of the markup (a DockPaneGroup, a tab control): only its items are used here.
    private ItemsControl DockPaneGroup => this.FindControl<ItemsControl>("DockPaneGroup")!;

    public CommonUndockedDialog() : base(false)
    {
        InitializeComponent();
    }

    public CommonUndockedDialog(CommonUndockedPanelDialogViewModel dlgVm) : base(dlgVm)
    {
        InitializeComponent();
        CloseOnCtrlOrCmdW = true;
        // The pane group hides tab headers, so it shows only this hosted panel.
        DockPaneGroup.Items.Add(dlgVm.PaneControl);
    }

    protected override void OnClosed(EventArgs e)
    {
        ViewModel.Close();

        //strange need for this
        this.FindDescendantOfType<IDisposable>()?.Dispose();
        // Disposes only the first IDisposable descendant found, if any; runs after the view model
        // is closed and before the base close handling.
        base.OnClosed(e);
    }
}
