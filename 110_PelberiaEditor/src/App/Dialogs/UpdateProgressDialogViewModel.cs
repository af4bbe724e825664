/*
 * Drives the update progress dialog from an IUpdater. Progress events become stage reports, the
 * completion event settles TcsResult and closes the dialog, and Cancel forwards to the updater.
 */
using Pelberia.Editor.App.Services;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using System;
using System.ComponentModel;
using ReactiveUI;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;

namespace Pelberia.Editor.App.Dialogs
{
    internal sealed class UpdateProgressDialogViewModel : ProgressDialogViewModel
    {
        private readonly IUpdater _deploy;
        /// <summary>
        /// Settled once, by OnUpdateCompleted, and awaited by callers for the outcome: true when
        /// the download finished, false when cancelled without an error, faulted on an error.
        /// </summary>
        public TaskCompletionSource<bool> TcsResult { get; } = new();

        public UpdateProgressDialogViewModel(IUpdater deploy, InfrastructureBroker infrastructureBroker, AppBroker appBroker) :
            base(infrastructureBroker, appBroker)
        {
            _deploy = deploy ?? throw new ArgumentNullException(nameof(deploy));

            // Both event subscriptions are added to Disposables, so they are removed from the
            // updater when the dialog's disposables are disposed.
            Observable.FromEventPattern<UpdateProgressChangedEventArgs>(h => _deploy.UpdateProgressChanged += h,
                         h => _deploy.UpdateProgressChanged -= h)
                .Subscribe(a => OnUpdateProgressChanged(a.EventArgs))
                .DisposeWith(Disposables);

            Observable.FromEventPattern<AsyncCompletedEventHandler, AsyncCompletedEventArgs>(h => _deploy.UpdateCompleted += h,
                         h => _deploy.UpdateCompleted -= h)
                .Subscribe(a => OnUpdateCompleted(a.EventArgs))
                .DisposeWith(Disposables);

            Title = "Downloading update";
            ReportStage(0, "Initializing...");
        }

        private void OnUpdateCompleted(AsyncCompletedEventArgs e)
        {
            // The error is checked first, so when the updater reports both an error and a cancel,
            // the task faults. False comes only from a cancel reported without an error.
            if (e.Error != null)
            {
                TcsResult.SetException(e.Error);
            }
            else
            {
                TcsResult.SetResult(!e.Cancelled);
            }

            Close();
        }

        private void OnUpdateProgressChanged(UpdateProgressChangedEventArgs e)
        {
            ReportStage(e.Progress, e.Status);
        }

        protected override bool CanCancel()
        {
            return true;
        }

        protected override void Cancel()
        {
            _deploy.CancelUpdate();
        }
    }
}
