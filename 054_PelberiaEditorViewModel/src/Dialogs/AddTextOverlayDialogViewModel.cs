/*
 * Dialog view model that holds one text overlay string with ReactiveUI change notification, under
 * a fixed title.
 */
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class AddTextOverlayDialogViewModel : DialogViewModel
    {
        public string TextOverlay
        {
            get => _textOverlay;
            // RaiseAndSetIfChanged stores the value and raises a change notification only when the
            // new value differs.
            set => this.RaiseAndSetIfChanged(ref _textOverlay, value);
        }
        string _textOverlay;

        public AddTextOverlayDialogViewModel(Brokers.InfrastructureBroker infrastructureBroker, Brokers.AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            Title = "Add Text Overlay";
        }
    }
}
