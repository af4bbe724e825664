/*
 * Holds the state behind a message box dialog: the message text and its format, the button labels,
 * an optional "do not show again" checkbox and the index of the chosen result. Choosing a result
 * goes through AcceptWithDialogResult, which records the index and then closes the dialog through
 * the base class's Accept.
 */
using System;
using System.Collections.ObjectModel;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Extensions;
using ReactiveUI.SourceGenerators;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class MessageBoxViewModel : DialogViewModel
    {
        /// <summary>
        /// Shared label strings for the common buttons.
        /// </summary>
        public static class Default
        {
            public const string Ok = "OK";
            public const string Cancel = "Cancel";
            public const string Yes = "Yes";
            public const string No = "No";
        }

        public static class Custom
        {
            public const string Publish = "Publish";

            public const string PublishAndUpload = "Publish and Upload";
            public const string YesToAll = "Yes to All";
            public const string NoToAll = "No to All";
        }

        public string Message { get; set; }
        public MessageContentFormat ContentFormat { get; set; }
        /// <summary>
        /// Computed on each read from ContentFormat, so it has no state of its own.
        /// </summary>
        public bool IsMarkdown => ContentFormat == MessageContentFormat.Markdown;
        /// <summary>
        /// Stays null until AcceptWithDialogResult sets it.
        /// </summary>
        public int? DialogResult { get; set; }

        
        public ObservableCollection<MessageBoxButtonViewModel> ButtonsViewModels { get; private set; } = new ObservableCollection<MessageBoxButtonViewModel>();

        /// <summary>
        /// The do-not-show-again settings are fixed here, because their properties are get-only.
        /// </summary>
        public MessageBoxViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
            bool useDoNotShowAgainOption = false, Action onDoNotShowAgainChanged = null,
            string doNotShowAgainMessage = null)
            : base(infrastructureBroker, appBroker)
        {
            UseDoNotShowAgainOption = useDoNotShowAgainOption;
            OnDoNotShowAgainChanged = onDoNotShowAgainChanged;
            DoNotShowAgainMessage = doNotShowAgainMessage;
        }

        public string[] Buttons { get; set; }
        public bool CenterInScreen { get; set; }

        /// <summary>
        /// The ReactiveUI source generator implements this property with change notification.
        /// </summary>
        [Reactive]
        public partial bool DoNotShowAgain { get; set; }
        public string DoNotShowAgainMessage { get; }
        public bool UseDoNotShowAgainOption { get; }
        public Action OnDoNotShowAgainChanged { get; }

        public void AcceptWithDialogResult(int dialogResult)
        {
            // The result is stored before Accept runs, so anything Accept triggers can already
            // read it.
            DialogResult = dialogResult;
            Accept();
        }
    }
}
