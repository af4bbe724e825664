/*
 * Extension methods that build dialog view models, show them through IDialogService and turn the
 * service's navigate-back callbacks into plain callbacks or awaitable tasks. Message boxes are
 * made by GetMessageBox and shown by NavigateTo with playback paused. When a box closes, a ticked
 * do-not-show-again option fires its callback before the caller learns the pressed button index.
 * Each async variant completes a TaskCompletionSource inside that callback, so its task finishes
 * only once the dialog is navigated back. File, folder and name dialogs create their view models,
 * set inputs on them, await NavigateToAsync and read the chosen values back off the same instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public static class IDialogServiceExtensions
    {
        #region Message Box

        /// <summary>
        /// Shows a message box whose buttons are the given labels, and onClosed receives the
        /// DialogResult, which ConfirmDialog reads as the index of the pressed button. No format is
        /// passed, so the content uses GetMessageBox's default PlainText format.
        /// </summary>
        public static void MessageBox(this IDialogService dialogService, string header, string content, string[] buttons, Action<int?> onClosed = null, DialogViewModel parentDialog = null, bool isModal = false, bool centerInScreen = false, bool useDoNotShowAgainOption = false, Action onDoNotShowAgainChanged = null, string doNotShowAgainMessage = null)
        {
            dialogService.NavigateTo(
                dialogService.GetMessageBox(header, content, buttons, isModal, centerInScreen, useDoNotShowAgainOption, onDoNotShowAgainChanged, doNotShowAgainMessage),
                pausePlayback: true,
                onNavigatedBack: (vm) =>
                    {
                        // The do-not-show-again callback runs only when the option was offered and
                        // the user ticked it, and it runs before onClosed.
                        if (vm.UseDoNotShowAgainOption && vm.DoNotShowAgain)
                        {
                            vm.OnDoNotShowAgainChanged();
                        }
                        onClosed?.Invoke(vm.DialogResult);
                    }, 
                parentDialog: parentDialog);
        }

        /// <summary>
        /// Same flow as MessageBox, but the result arrives through the returned task instead of a
        /// callback, and a content format can be chosen.
        /// </summary>
        public static Task<int?> MessageBoxAsync(this IDialogService dialogService, string header, string content, string[] buttons, DialogViewModel parentDialog = null, bool isModal = false, bool centerInScreen = false, bool useDoNotShowAgainOption = false, Action onDoNotShowAgainChanged = null, string doNotShowAgainMessage = null, MessageContentFormat format = MessageContentFormat.PlainText)
        {
            // Completed from the navigate-back callback; if the dialog is never navigated back,
            // the task stays pending.
            TaskCompletionSource<int?> tcs = new TaskCompletionSource<int?>();
            dialogService.NavigateTo(
                dialogService.GetMessageBox(header, content, buttons, isModal, centerInScreen, useDoNotShowAgainOption, onDoNotShowAgainChanged, doNotShowAgainMessage, format),
                pausePlayback: true,
                onNavigatedBack: (vm) =>
                {
                    if (vm.UseDoNotShowAgainOption && vm.DoNotShowAgain)
                    {
                        vm.OnDoNotShowAgainChanged();
                    }
                    tcs.SetResult(vm.DialogResult);
                },
                parentDialog: parentDialog);
            return tcs.Task;
        }

        public static MessageBoxViewModel GetMessageBox(this IDialogService dialogService, string header, string content, string[] buttons, bool isModal = false, bool centerInScreen = false, bool useDoNotShowAgainOption = false, Action onDoNotShowAgainChanged = null, string doNotShowAgainMessage = null, MessageContentFormat format = MessageContentFormat.PlainText)
        {
            // The three do-not-show-again values go to the container's CreateInstance as extra
            // arguments, while the display settings are set as properties afterwards.
            MessageBoxViewModel vm = dialogService.Container.CreateInstance<MessageBoxViewModel>(useDoNotShowAgainOption, onDoNotShowAgainChanged, doNotShowAgainMessage);
            vm.Buttons = buttons;
            vm.Title = header;
            vm.Message = content;
            vm.IsModal = isModal;
            vm.CenterInScreen = centerInScreen;
            vm.ContentFormat = format;
            return vm;
        }

        public static void ConfirmDialog(this IDialogService dialogService, string header, string content, Action<bool> onClosed = null, DialogViewModel parentDialog = null, bool isModal = false)
        {
            // Index 0 is the OK button, so OK yields true; Cancel (index 1) or any other result,
            // including null, yields false.
            dialogService.MessageBox(header, content,
                    new[] { "OK", "Cancel" },
                    dialogResult => { onClosed?.Invoke(dialogResult == 0); },
                    parentDialog, isModal);
        }

        /// <summary>
        /// Awaitable form of ConfirmDialog: the task completes with the same OK-means-true mapping
        /// when the box closes.
        /// </summary>
        public static Task<bool> ConfirmDialogAsync(this IDialogService dialogService, string header, string content, DialogViewModel parentDialog = null, bool isModal = false)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            dialogService.MessageBox(header, content,
                buttons: new[] { "OK", "Cancel" },
                onClosed: dialogResult => tcs.SetResult(dialogResult == 0),
                parentDialog, isModal);
            return tcs.Task;
        }

        /// <summary>
        /// Single OK button shorthand; the callback still receives the raw DialogResult.
        /// </summary>
        public static void MessageBox(this IDialogService dialogService, string header, string content, Action<int?> onClosed = null, DialogViewModel parentDialog = null, bool isModal = false)
        {
            dialogService.MessageBox(header, content, new[] { "OK" }, onClosed, parentDialog, isModal);
        }

        /// <summary>
        /// Awaitable single OK box. The Task&lt;int?&gt; is returned as a plain Task, so callers
        /// only wait for it to close.
        /// </summary>
        public static Task MessageBoxAsync(this IDialogService dialogService, string header, string content, DialogViewModel parentDialog = null, bool isModal = false)
        {
            return dialogService.MessageBoxAsync(header, content, new[] { "OK" }, parentDialog, isModal, format: MessageContentFormat.PlainText);
        }

        /// <summary>
        /// Builds and navigates the box itself rather than calling the other MessageBoxAsync. As a
        /// result, no do-not-show-again handling applies and the box is never centered.
        /// </summary>
        public static Task MessageBoxAsync(this IDialogService dialogService, string header, string content, MessageContentFormat format, DialogViewModel parentDialog = null, bool isModal = false)
        {
            TaskCompletionSource<int?> tcs = new TaskCompletionSource<int?>();
            dialogService.NavigateTo(
                dialogService.GetMessageBox(header, content, new[] { "OK" }, isModal, format: format),
                pausePlayback: true,
                onNavigatedBack: (vm) => tcs.SetResult(vm.DialogResult),
                parentDialog: parentDialog);
            return tcs.Task;
        }

        /// <summary>
        /// Copies the filter list and defaults onto a new view model, waits for the dialog, then
        /// returns SelectedFile from the instance NavigateToAsync hands back.
        /// </summary>
        public static async Task<FileInfo> SaveFileDialogAsync(this IDialogService dialogService, IEnumerable<string> filters, string defaultFileName = null,
            string initialDirectory = null, string defaultExtension = null, DialogViewModel parentDialog = null)
        {
            SaveFileDialogViewModel viewModel = dialogService.Container.CreateInstance<SaveFileDialogViewModel>();
            viewModel.Filters = filters;
            viewModel.DefaultFileName = defaultFileName;
            viewModel.InitialDirectory = initialDirectory;
            viewModel.DefaultExtension = defaultExtension;
            viewModel = await dialogService.NavigateToAsync(viewModel, parentDialog: parentDialog);
            return viewModel.SelectedFile;
        }

        /// <summary>
        /// One filter becomes a one-element array for the list overload.
        /// </summary>
        public static Task<FileInfo> SaveFileDialogAsync(this IDialogService dialogService, string filter, string defaultFileName = null,
            string initialDirectory = null, string defaultExtension = null, DialogViewModel parentDialog = null)
        {
            return dialogService.SaveFileDialogAsync(new[] { filter }, defaultFileName, initialDirectory, defaultExtension, parentDialog);
        }

        public static async Task<FileInfo> OpenFileDialogAsync(this IDialogService dialogService, IEnumerable<string> filters, string initialDirectory = null, DialogViewModel parentDialog = null)
        {
            OpenFileDialogViewModel viewModel = dialogService.Container.CreateInstance<OpenFileDialogViewModel>();
            viewModel.Filters = filters;
            viewModel.InitialDirectory = initialDirectory;
            viewModel = await dialogService.NavigateToAsync(viewModel, parentDialog: parentDialog);
            // The null-conditional reads give null when the returned view model or its
            // SelectedFiles is null, and FirstOrDefault gives null on an empty selection. Only the
            // first of several selected files is returned.
            return viewModel?.SelectedFiles?.FirstOrDefault();
        }

        public static Task<FileInfo> OpenFileDialogAsync(this IDialogService dialogService, string filter, string initialDirectory = null, DialogViewModel parentDialog = null)
        {
            return dialogService.OpenFileDialogAsync(new[] { filter }, initialDirectory, parentDialog);
        }

        /// <summary>
        /// Same setup as OpenFileDialogAsync, but with AllowMultiple set, and it returns the whole
        /// SelectedFiles array.
        /// </summary>
        public static async Task<FileInfo[]> OpenFilesDialogAsync(this IDialogService dialogService, IEnumerable<string> filters, string initialDirectory = null, DialogViewModel parentDialog = null)
        {
            OpenFileDialogViewModel viewModel = dialogService.Container.CreateInstance<OpenFileDialogViewModel>();
            viewModel.Filters = filters;
            viewModel.InitialDirectory = initialDirectory;
            viewModel.AllowMultiple = true;
            viewModel = await dialogService.NavigateToAsync(viewModel, parentDialog: parentDialog);
            return viewModel.SelectedFiles;
        }

        /// <summary>
        /// SelectedFolder is both the starting folder and the result, and the dialog is always
        /// forced modal.
        /// </summary>
        public static async Task<string> OpenFolderDialogAsync(this IDialogService dialogService, string selectedFolder, DialogViewModel parentDialog = null)
        {
            OpenFolderDialogViewModel viewModel = dialogService.Container.CreateInstance<OpenFolderDialogViewModel>();
            viewModel.SelectedFolder = selectedFolder;
            viewModel.IsModal = true;
            viewModel = await dialogService.NavigateToAsync(viewModel, parentDialog: parentDialog);
            return viewModel.SelectedFolder;
        }

        #endregion

        #region NameDialogs

        /// <summary>
        /// The name dialogs are constructed directly with the infrastructure and app brokers from
        /// the container. They are then shown through OpenEnterNameDialogAsync, which yields the
        /// entered name.
        /// </summary>
        public static async Task<string> OpenEnterFolderNameDialogAsync(this IDialogService dialogService, string title, bool pausePlayback = true, DialogViewModel parentDialog = null)
        {
            EnterFolderNameDialogViewModel viewModel = new EnterFolderNameDialogViewModel(title, dialogService.Container.GetService<InfrastructureBroker>(), dialogService.Container.GetService<AppBroker>());
            return await dialogService.OpenEnterNameDialogAsync(viewModel, pausePlayback, parentDialog);
        }

        public static async Task<string> OpenEnterTemplateNameDialogAsync(this IDialogService dialogService, string title = null, string defaultName = null, bool pausePlayback = true, DialogViewModel parentDialog = null)
        {
            EnterTemplateNameDialogViewModel viewModel = new EnterTemplateNameDialogViewModel(title, defaultName, dialogService.Container.GetService<InfrastructureBroker>(), dialogService.Container.GetService<AppBroker>());
            return await dialogService.OpenEnterNameDialogAsync(viewModel, pausePlayback, parentDialog);
        }

        /// <summary>
        /// Turns on the open-to option with a preselected placement and returns the whole view
        /// model, so the caller can read both the name and the chosen placement.
        /// </summary>
        public static async Task<EnterTemplateNameDialogViewModel> OpenEnterTemplateNameWithOpenToDialogAsync(this IDialogService dialogService, PanelPlacement selectedPlacement, string title = null, string defaultName = null, bool pausePlayback = true, DialogViewModel parentDialog = null)
        {
            EnterTemplateNameDialogViewModel viewModel = new EnterTemplateNameDialogViewModel(
                title, defaultName, dialogService.Container.GetService<InfrastructureBroker>(),
                dialogService.Container.GetService<AppBroker>())
            {
                IsOpenToVisible = true,
                SelectedPlacement = selectedPlacement
            };
            return await dialogService.NavigateToAsync(viewModel, pausePlayback, parentDialog: parentDialog);
        }

        public static async Task<string> OpenEnterEditNameDialogAsync(this IDialogService dialogService, string title, string defaultName = null, bool pausePlayback = true, DialogViewModel parentDialog = null)
        {
            EnterEditNameViewModel viewModel = new EnterEditNameViewModel(title, defaultName, dialogService.Container.GetService<InfrastructureBroker>(), dialogService.Container.GetService<AppBroker>());
            return await dialogService.OpenEnterNameDialogAsync(viewModel, pausePlayback, parentDialog);
        }

        /// <summary>
        /// Edit-name counterpart of the template variant above: it shows the open-to option and
        /// returns the view model instead of just the name.
        /// </summary>
        public static async Task<EnterEditNameViewModel> OpenEnterEditNameWithOpenToDialogAsync(this IDialogService dialogService, string title, PanelPlacement selectedPlacement, string defaultName = null, bool pausePlayback = true, DialogViewModel parentDialog = null)
        {
            var viewModel = new EnterEditNameViewModel(
                title,
                defaultName,
                dialogService.Container.GetService<InfrastructureBroker>(),
                dialogService.Container.GetService<AppBroker>())
                {
                    IsOpenToVisible = true,
                    SelectedPlacement = selectedPlacement
                };
            return await dialogService.NavigateToAsync(viewModel, pausePlayback, parentDialog: parentDialog);
        }

        #endregion

        /// <summary>
        /// Wraps the ready instance in a factory lambda so the service's factory-based NavigateTo
        /// can be used.
        /// </summary>
        public static void NavigateTo<TViewModel>(this IDialogService dialogService, TViewModel dialog, bool pausePlayback = false, Action<TViewModel> onNavigatedBack = null, DialogViewModel parentDialog = null) where TViewModel : DialogViewModel
        {
            dialogService.NavigateTo(() => dialog, pausePlayback, onNavigatedBack, parentDialog);
        }

        public static Task<TViewModel> NavigateToAsync<TViewModel>(this IDialogService dialogService, bool pausePlayback = false, Action<TViewModel> onNavigatedBack = null, DialogViewModel parentDialog = null) where TViewModel : DialogViewModel
        {
            // The factory is invoked at once by the overload below, so the container creates the
            // instance before navigation starts.
            return dialogService.NavigateToAsync(() => dialogService.Container.CreateInstance<TViewModel>(), pausePlayback, onNavigatedBack, parentDialog);
        }

        public static Task<TViewModel> NavigateToAsync<TViewModel>(this IDialogService dialogService, Func<TViewModel> getViewModel, bool pausePlayback = false, Action<TViewModel> onNavigatedBack = null, DialogViewModel parentDialog = null) where TViewModel : DialogViewModel
        {
            // Calls the factory immediately and passes the resulting instance to the
            // instance-based NavigateToAsync.
            return dialogService.NavigateToAsync(getViewModel(), pausePlayback, onNavigatedBack, parentDialog);
        }

        /// <summary>
        /// Publishes SelectSportDialogEvent with true before showing the picker and with false
        /// after its task completes, bracketing the time it is open. The sport list reaches the
        /// view model through the given container, not the service's own.
        /// </summary>
        public static async Task<SelectSportDialogViewModel> OpenSelectSportDialog(this IDialogService dialogService, IEventManager eventManager, IDependencyInjectionContainer container, IEnumerable<LanvaLix.Sport.Sport> sports)
        {
            eventManager.GetEvent<SelectSportDialogEvent>().Publish(new SelectSportDialogEventArgs(true));
            SelectSportDialogViewModel outSports = await dialogService.NavigateToAsync(container.CreateInstance<SelectSportDialogViewModel>(sports), true);
            eventManager.GetEvent<SelectSportDialogEvent>().Publish(new SelectSportDialogEventArgs(false));

            return outSports;
        }

        public static void ShowAppDirectoryWarningIfNeeded(this IInfoDialogProvider infoDialogProvider, string appDirectory, Client.IFileSystemHelper fileSystemHelper)
        {
            // The warning appears only when the folder is not local and the provider still allows
            // this info dialog kind; both conditions must hold.
            if (!fileSystemHelper.IsLocalFolder(appDirectory) &&
                infoDialogProvider.CanShow(global::Pelberia.Editor.Model.Configuration.InfoDialogKind.AppDirectory))
            {
                infoDialogProvider.ShowInfoDialog(global::Pelberia.Editor.Model.Configuration.InfoDialogKind.AppDirectory);
            }
        }

        /// <summary>
        /// Wraps the preview in a telemetry activity tagged with the report description. The
        /// activity is marked Ok only when the user accepted; otherwise its status is left unset.
        /// Returns the Accepted flag.
        /// </summary>
        public static async Task<bool> PreviewReport(this IDialogService dialogService, Client.Reporting.ViewModels.ReportPreviewViewModel previewViewModel, DialogViewModel parentDialog = null)
        {
            using Activity activity = Client.Telemetry.OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Report.Print);
            var viewModel = dialogService.Container.CreateInstance<ViewModel.Dialogs.Reporting.ReportPreviewDialogViewModel>();
            viewModel.Preview = previewViewModel;
            // The activity may be null, so tagging and status use null-conditional calls.
            activity?.SetTag(Keys.Properties.Description, previewViewModel.Description);
            await dialogService.NavigateToAsync(viewModel, parentDialog: parentDialog);

            // Read from the view model instance after navigation, not from NavigateToAsync's
            // result.
            bool accepted = viewModel.Accepted;
            if (accepted)
            {
                activity?.SetStatus(ActivityStatusCode.Ok);
            }

            return accepted;
        }

        public static void ShowMessagingUnavailable(this IDialogService dialogService)
        {
            // Fixed modal notice with a single OK button and no close callback.
            dialogService.MessageBox("Messaging unavailable", "Messaging on clips is available for Editor Max users. To upgrade to Max, contact Jordan Reyes (j.reyes@company.example).", isModal: true);
        }
    }
}
