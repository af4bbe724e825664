/*
 * Base view model for dialogs: it holds the title, subtitle, pinned and busy state, and exposes
 * Accept and Close commands guarded by the overridable CanAccept and CanClose. Accept sets
 * Accepted and navigates back through the dialog service with a true result. Close first awaits
 * OnClosing, which runs the overridable GetClosingTask, and navigates back with no result only if
 * that task yields true. The Escape action arrives through Execute and is routed into the Close
 * command. WithBusy runs work on the thread pool while flagging the dialog as busy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Serilog;

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class DialogViewModel : ReactiveViewModel, IAppActionTarget, IClosingAwareViewModel
{
    /// <summary>
    /// When UseKeyWhitelist is true, leaving the dialog (Escape) is the only listed key.
    /// </summary>
    private static readonly ActionKeys[] _keysWhitelist =
    [
        ActionKeys.LeaveCurrentDialog
    ];

    /// <summary>
    /// In-flight closing check, so that overlapping OnClosing calls await one shared task instead
    /// of each starting their own.
    /// </summary>
    private Task<bool> _closingTask;
    private string _subTitle;

    public DialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker)
    {
        InfrastructureBroker = infrastructureBroker;
        AppBroker = appBroker;

        DialogService = infrastructureBroker.DialogService;
        MvvmManager = infrastructureBroker.MvvmManager;

        AppActionService = appBroker.AppActionService;

        // Both commands take their enabled state from CanAccept and CanClose, which are only
        // re-queried when RefreshCommands is called.
        AcceptCommand = MvvmManager.CreateCommand(Accept, CanAccept);
        CloseCommand = new AsyncCommand(Close, CanClose);
    }

    protected IDialogService DialogService { get; }

    protected IMvvmManager MvvmManager { get; }

    protected IAppActionService AppActionService { get; }

    protected AppBroker AppBroker { get; }

    protected InfrastructureBroker InfrastructureBroker { get; }

    public IInfoBubbleProvider InfoBubbleProvider => AppBroker.InfoBubbleProvider;

    public IAppActionToolTipProvider ToolTipProvider => AppBroker.AppActionToolTipProvider;

    public virtual string Title
    {
        get => _title;
        set => this.RaiseAndSetIfChanged(ref _title, value);
    }

    public string SubTitle
    {
        get => _subTitle;
        set => this.RaiseAndSetIfChanged(ref _subTitle, value);
    }

    public virtual bool IsTitleVisible => true;

    public DialogViewModel Parent { get; set; }

    internal NavigationStackItem NavigationStackItem { get; set; }

    public bool IsModal { get; set; }

    public bool IsNative { get; set; }

    [Reactive]
    public partial bool IsPinned { get; set; }

    public bool Accepted { get; protected set; }

    public bool Closing { get; set; }

    public bool ClosingByUser { get; set; }

    public AsyncCommand CloseCommand { get; }

    public IDelegateCommand AcceptCommand { get; }

    [Reactive]
    public partial bool IsBusy { get; set; }

    [Reactive]
    public partial string BusyDescription { get; set; }

    /// <summary>
    /// Default shown until a subclass or caller assigns a title.
    /// </summary>
    private string _title = "Information";

    /// <summary>
    /// Subclasses call this after any state change that affects CanAccept or CanClose, so bound
    /// controls update their enabled state.
    /// </summary>
    protected void RefreshCommands()
    {
        AcceptCommand?.RaiseCanExecuteChanged();
        CloseCommand?.RaiseCanExecuteChanged();
    }

    protected virtual bool CanClose()
    {
        return true;
    }

    protected virtual bool CanAccept()
    {
        return true;
    }

    public virtual void Accept()
    {
        // Set before navigating, so Accepted is already true by the time the dialog service
        // handles GoBack.
        Accepted = true;
        GoBack(true);
    }

    public virtual async Task Close()
    {
        // A false result from the closing task keeps the dialog open, and GoBack then passes a
        // null dialog result.
        if (await OnClosing())
        {
            GoBack();
        }
    }

    public virtual Task<bool> GetClosingTask()
    {
        return Task.FromResult(true);
    }

    public async Task<bool> OnClosing()
    {
        // A second call made while the first is still awaiting reuses the same task and gets the
        // same result; the field is cleared afterwards, so a later close asks again.
        if (_closingTask == null)
        {
            _closingTask = GetClosingTask();
        }

        var result = await _closingTask;
        _closingTask = null;

        return result;
    }

    public virtual void GoBack(bool? dialogResult = null)
    {
        DialogService.GoBack(this, dialogResult);
    }

    public virtual bool IsDuplicateInNavigation(DialogViewModel dialog)
    {
        // A null candidate never counts as a duplicate.
        if (dialog == null)
            return false;

        // Only the exact runtime type counts, so a subclass instance and a base instance are not
        // duplicates.
        return dialog.GetType() == GetType();
    }

    public virtual bool IsCloseableByEscape => true;

    public virtual bool IsCloseableBySystem => true;

    public virtual bool UseKeyWhitelist => true;

    public IEnumerable<ActionKeys> KeysWhitelist => _keysWhitelist;

    public virtual bool Execute(ActionKeys action, HotKey key)
    {
        // Any other action, or a dialog that may not close, returns false.
        if (action == ActionKeys.LeaveCurrentDialog && IsCloseableByEscape && CanClose())
        {
            return CloseCommand.ExecuteIfCan();
        }

        return false;
    }

    protected async Task<bool> WithBusy(Action action, string description)
    {
        BusyDescription = description;
        IsBusy = true;

        try
        {
            // The action runs on a thread pool thread; any exception is logged and reported as
            // false, and IsBusy is reset on both paths.
            await Task.Run(action.Invoke);
            return true;
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error during operation: {Description}", description);
            return false;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
