/*
 * Captures key presses in a dialog and passes them to its view model as hot keys. A tunneling key
 * handler added in OnInitialized converts each key event and marks it handled when the view model
 * accepts it. The handler is removed on close.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class AssignHotKeyDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    private readonly AssignHotKeyDialogViewModel _viewModel;

    public AssignHotKeyDialog()
    {
        InitializeComponent();
    }

    public AssignHotKeyDialog(AssignHotKeyDialogViewModel viewModel) : base(viewModel)
    {
        _viewModel = viewModel;
        InitializeComponent();
    }

    private void AssignHotKeyDialogKeyDown(object? sender, KeyEventArgs e)
    {
        // A rejected key stays unhandled, so it keeps routing to child controls.
        if (_viewModel.AssignNew(AvaloniaKeyMap.ToHotKey(e, false)))
            e.Handled = true;
    }

    protected override void OnClosed(EventArgs e)
    {
        RemoveHandler(KeyDownEvent, AssignHotKeyDialogKeyDown);
        base.OnClosed(e);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Tunnel routing lets the dialog see keys before focused child controls.
        AddHandler(KeyDownEvent, AssignHotKeyDialogKeyDown, RoutingStrategies.Tunnel);
    }
}
