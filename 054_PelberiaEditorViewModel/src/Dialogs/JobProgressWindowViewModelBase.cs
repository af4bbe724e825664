/*
 * Base for job progress windows. It registers a JobProgressViewModel with IJobProgressManager
 * under its own Id and mirrors its Title, Status, percent and cancel state onto it through
 * SynchronizeProgress. ReportStage and CompleteJob marshal their updates through
 * Dispatcher.BeginInvoke before syncing. As an IObservable<int>, it forwards ProgressPercent to
 * observers on the UI thread and completes them once Completed becomes true. GoBack removes the
 * job entry again.
 */
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Tools;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Services.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs;

public abstract partial class JobProgressWindowViewModelBase : WindowViewModel, IObservable<int>
{
    public Guid Id { get; } = Guid.NewGuid();

    protected IDispatcher Dispatcher { get; }

    protected IJobProgressManager JobProgressManager { get; }

    private readonly Subject<int> _progressSubject = new();

    protected JobProgressViewModel JobProgressViewModel { get; }

    [Reactive] public partial string Status { get; protected set; }

    [Reactive] public partial string Info { get; set; }

    [Reactive] public partial int ProgressPercent { get; set; }

    [Reactive] public partial bool CanCancel { get; protected set; }

    [Reactive] public partial bool Completed { get; protected set; }

    [Reactive] public partial int ItemsCount { get; protected set; }

    protected JobProgressWindowViewModelBase(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IJobProgressManager jobProgressManager, string iconResourceName, string cancelCommandTooltip = "Cancel") : base(infrastructureBroker, appBroker)
    {
        Dispatcher = appBroker.Dispatcher;
        JobProgressManager = jobProgressManager;
        CanCancel = true;
        // Re-evaluates AcceptCommand's enabled state whenever cancellation becomes allowed or
        // disallowed.
        this.WhenAnyValue(vm => vm.CanCancel).Subscribe(_ => AcceptCommand.RaiseCanExecuteChanged()).DisposeWith(Disposables);
        this.WhenAnyValue(vm => vm.ProgressPercent).ObserveOnUI().Subscribe(_progressSubject).DisposeWith(Disposables);
        // Emits the final percent once more, then completes the subject. Any later percent changes
        // pushed into it are not delivered to observers.
        this.WhenAnyValue(vm => vm.Completed).Where(completed => completed).ObserveOnUI().Subscribe(_ => {
            _progressSubject.OnNext(ProgressPercent);
            _progressSubject.OnCompleted();
        }).DisposeWith(Disposables);

        JobProgressViewModel = new JobProgressViewModel(Id)
        {
            IconResourceName = iconResourceName,
            CancelCommandTooltip = cancelCommandTooltip,
            ActivateCommand = infrastructureBroker.MvvmManager.CreateCommand(BringToFrontRequest)
        };
        // Registered at construction, so the job appears in the manager's list until GoBack
        // removes it by Id.
        JobProgressManager.AddJob(JobProgressViewModel);
    }

    public IDisposable Subscribe(IObserver<int> observer) => _progressSubject.Subscribe(observer);

    public void ReportStage(int percent, string message)
    {
        Dispatcher.BeginInvoke(() =>
        {
            Status = message;
            ProgressPercent = percent;
            SynchronizeProgress();
        });
    }

    protected void CompleteJob(string message, bool success)
    {
        Dispatcher.BeginInvoke(() =>
        {
            ProgressPercent = 100;
            CanCancel = false;
            Status = message;
            // A failed job leaves Completed false, so observers are not completed here. A later
            // Close sets it to true.
            Completed = success;
            SynchronizeProgress();
        });
    }

    public override Task Close()
    {
        // Closing a job that can still be cancelled first runs the cancel hook, then marks it
        // completed so observers finish.
        if (CanCancel)
            OnCancelRequested();
        Completed = true;
        return base.Close();
    }

    protected virtual void OnCancelRequested() {}

    public override void GoBack(bool? dialogResult = null)
    {
        JobProgressManager.RemoveJob(Id);
        base.GoBack(dialogResult);
    }

    protected virtual void SynchronizeProgress()
    {
        JobProgressViewModel.Title = Title;
        JobProgressViewModel.Status = Status;
        JobProgressViewModel.Percentage = ProgressPercent;
        // A null CancelCommand removes the cancel action from the job entry once the job can no
        // longer be cancelled.
        JobProgressViewModel.CancelCommand = CanCancel ? CloseCommand : null;
        JobProgressViewModel.OpenCommand = null;
    }
}
