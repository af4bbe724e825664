/*
 * Dialog view model exposing a URL and a command that copies it to the clipboard.
 */
using ReactiveUI.SourceGenerators;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class ShareURLDialogViewModel : DialogViewModel
{
    [Reactive]
    public partial string Url { get; set; }
    public System.Windows.Input.ICommand CopyLinkCommand { get; }
    public ShareURLDialogViewModel(Pelberia.Editor.ViewModel.Brokers.InfrastructureBroker infrastructureBroker, Pelberia.Editor.ViewModel.Brokers.AppBroker appBroker) : base(infrastructureBroker, appBroker)
    {
        // Url is read each time the command runs, not at construction, so the latest value is
        // copied.
        this.CopyLinkCommand = ReactiveUI.ReactiveCommand.CreateFromTask(() => appBroker.ClipboardProvider.SetClipboard(this.Url)).DisposeWith(base.Disposables);
    }
}
