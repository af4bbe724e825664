using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// The media player window, for the player undocked from the main window; it comes to the front
/// when the view model asks for it (an activation request while the player floats), and closing it
/// docks the player again.
/// </summary>
public partial class PlayerDialog : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public PlayerDialog() : base(false)
    {
        InitializeComponent();
    }

    public PlayerDialog(PlayerDialogViewModel viewModel) : base(viewModel, true)
    {
        InitializeComponent();
        // The request comes on a background thread.
        viewModel.RequestActivate = () => Dispatcher.UIThread.Post(Activate);
        // The app's one player host moves into this window while the player is undocked.
        DependencyResolver.Get<IPlayerHostService>().SetPlayerHost(global::Avalonia.Controls.ControlExtensions.FindControl<global::Avalonia.Controls.Grid>(this, "PlayerHost")!);
        // Closing the window docks the player again (the control panel's dock command), and the
        // dock pane takes the player host back.
        Closed += (_, _) => DependencyResolver.Get<ControlPanelViewModel>().DockPlayerCommand.ExecuteIfCan();
    }
}
