/*
 * A dialog view model that exposes a bindable image name, which defaults to announcement.png, and
 * a command that passes a URI string to the application's NavigateToUri.
 */
using ReactiveUI;

using Pelberia.Editor.Mvvm;

using Pelberia.Editor.Services.Interfaces;

using Pelberia.Editor.ViewModel.Brokers;

using Pelberia.Editor.ViewModel.Dialogs;



namespace Pelberia.Editor.ViewModel

{
    public class AnnouncementDialogViewModel : DialogViewModel

    {

        private readonly IApplication _application;



        public IDelegateCommand<string> NavigateToUriCommand { get; }



        private string _imageName = "announcement.png";

        public string ImageName

        {

            get => _imageName;

            // RaiseAndSetIfChanged raises a change notification only when the new value differs
            // from the stored one.
            set => this.RaiseAndSetIfChanged(ref _imageName, value);

        }



        public AnnouncementDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)

        {

            _application = appBroker.Application;

            // The command's string parameter is the URI, which goes straight to the application
            // captured just above.
            NavigateToUriCommand = infrastructureBroker.MvvmManager.CreateCommand<string>(DoNavigateToUri);

        }



        private void DoNavigateToUri(string uri)

        {

            _application.NavigateToUri(uri);

        }

    }

}
