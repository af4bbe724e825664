/*
 * Drives a progress dialog whose state moves from in progress to completed or failed as callers
 * report stages, possibly from a worker thread. ReportStage and ReportComplete apply their updates
 * on the dispatcher thread through InvokeSafe. A subscription on State and OpenFolderPath then
 * recomputes which of the Cancel, Close and Open buttons are visible. Cancel closes the dialog,
 * and Open browses to the folder when it exists and then accepts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Serilog;
using System.IO;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class ProgressDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// InProgress is the enum default, so a new dialog shows Cancel until a completion is
        /// reported.
        /// </summary>
        private enum ProgressState
        {
            InProgress,
            Completed,
            Failed
        }
        
        [Reactive]
        public partial int ProgressPercent { get; private set; }
        
        [Reactive]
        public required partial string? StatusMessage { get; set; }
        
        [Reactive]
        public required partial string? OpenFolderPath { get; set; }
        
        [Reactive]
        public partial bool IsOpenVisible { get; private set; }

        [Reactive]
        public partial bool IsCancelVisible { get; private set; }

        [Reactive]
        public partial bool IsCloseVisible { get; private set; }
        
        [Reactive]
        private partial ProgressState State { get; set; }

        private readonly IDispatcher _dispatcher;
        
        public IDelegateCommand OpenCommand { get; }
        public IDelegateCommand CancelCommand { get; }

        public ProgressDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            _dispatcher = appBroker.Dispatcher;
            OpenCommand = infrastructureBroker.MvvmManager.CreateCommand(Open, CanOpen);
            CancelCommand = infrastructureBroker.MvvmManager.CreateCommand(Cancel, CanCancel);
            
            // WhenAnyValue emits the current values at once and again on every change of either
            // property, so the flags are right from construction onward; the subscription is
            // disposed with Disposables.
            this.WhenAnyValue(x => x.State, x => x.OpenFolderPath, (state, openFolderPath) => new { state, openFolderPath })
                .Subscribe(values =>
                {
                    IsCancelVisible = values.state == ProgressState.InProgress;
                    IsCloseVisible = values.state == ProgressState.Completed || values.state == ProgressState.Failed;
                    // Open needs both success and a non-empty path, so Completed with a null path
                    // shows Close alone.
                    IsOpenVisible = values.state == ProgressState.Completed && string.IsNullOrEmpty(values.openFolderPath) == false;
                }).DisposeWith(Disposables);
        }

        protected virtual bool CanCancel()
        {
            return true;
        }

        protected virtual void Cancel()
        {
            // Close is not awaited here; the handler given to Forget logs any failure as a
            // warning.
            Close().Forget(ex => Log.Warning(ex, "Close failed"));
        }

        protected virtual bool CanOpen()
        {
            return true;
        }
        
        protected virtual void Open()
        {
            // A null or missing folder skips navigation, yet the dialog is still accepted below.
            if (Directory.Exists(OpenFolderPath))
            {
                AppBroker.Application.NavigateToUri(OpenFolderPath);
            }

            Accept();
        }
        
        /// <summary>
        /// Any call, even after a completion, puts State back to InProgress and shows Cancel again.
        /// </summary>
        public void ReportStage(int progress, string status)
        {
            InvokeSafe(() =>
            {
                ProgressPercent = progress;
                StatusMessage = status;
                State = ProgressState.InProgress;
            });
        }

        /// <summary>
        /// The bar is set to 100 on both outcomes; a failure picks Failed, which keeps Open hidden.
        /// </summary>
        public void ReportComplete(string message, bool success = true)
        {
            InvokeSafe(() =>
            {
                ProgressPercent = 100;
                StatusMessage = message;
                State = success ? ProgressState.Completed : ProgressState.Failed;
            });
        }
        
        /// <summary>
        /// Runs the action at once on the dispatcher thread, otherwise queues it there without
        /// waiting, so the caller may return before the properties change.
        /// </summary>
        private void InvokeSafe(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action);
            }
        }
    }
}
