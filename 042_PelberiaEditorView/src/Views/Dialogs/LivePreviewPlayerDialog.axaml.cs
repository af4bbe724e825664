using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;
using WindowBase = Pelberia.Editor.View.Dialogs.WindowBase;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// The live window of a capture (an asset or a preview URL): the view makes the video player, hands
/// it to the view model, which opens the stream once the window has loaded, and shows its view.
/// </summary>
public partial class LivePreviewPlayerDialog : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public LivePreviewPlayerDialog() : base(false)
    {
        InitializeComponent();
    }

    public LivePreviewPlayerDialog(LivePreviewPlayerDialogViewModel viewModel) : base(viewModel, false)
    {
        InitializeComponent();

        var player = DependencyResolver.Get<IVideoPlayerControlView<Control>>();
        viewModel.Player = player.Player;
        this.FindControl<ContentControl>("PlayerPresenter")!.Content = player.View;
    }
}
