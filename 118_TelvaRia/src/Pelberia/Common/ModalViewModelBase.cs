/*
 * Provides modal view models with a header, four commands and a result stream that callers await.
 * The constructor wires each command to an overridable action and an overridable can-execute
 * observable. Every action ends by pushing a value through SetModalResult, and WaitOnCloseAsync
 * and WaitOnResultAsync complete on the first such value.
 */
using Pelberia.Common.ViewModels;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;

namespace Pelberia.Common;

public abstract class ModalViewModelBase<TResult> : RoutableViewModelBase, IModalViewModelBase<TResult>
{
    #region Fields

    private ISubject<TResult>? _result;
    private string _header;

    #endregion Fields

    #region Constructors

    protected ModalViewModelBase(string header)
    {
        Header = header;

        // These are virtual calls made from the base constructor, so a derived override of a
        // CanExecute method runs before the derived constructor body. It must not depend on fields
        // that constructor sets.
        YesCommand = ReactiveCommand.CreateFromTask(OnYes, CanExecuteYes());
        NoCommand = ReactiveCommand.Create(OnNo, CanExecuteNo());
        CancelCommand = ReactiveCommand.Create(OnCancel, CanExecuteCancel());
        CloseCommand = ReactiveCommand.Create(OnClose, CanExecuteClose());
    }

    #endregion Constructors

    #region Implemented interface members

    #region IModalViewModel

    public string Header
    {
        get => _header;

        protected set => this.RaiseAndSetIfChanged(ref _header, value);
    }

    public ICommand YesCommand { get; protected set; }

    public ICommand NoCommand { get; protected set; }

    public ICommand CancelCommand { get; protected set; }

    public ICommand CloseCommand { get; protected set; }

    /// <summary>
    /// Created lazily and delivered on the main-thread scheduler. A result only reaches subscribers
    /// if this property was read before SetModalResult runs.
    /// </summary>
    public IObservable<TResult> Result => _result ??= new ScheduledSubject<TResult>(RxApp.MainThreadScheduler);

    public async Task WaitOnCloseAsync()
    {
        await Result.FirstAsync();
    }

    public async Task<TResult> WaitOnResultAsync()
    {
        return await Result.FirstAsync();
    }

    protected virtual Task OnYes()
    {
        CloseModal();

        return Task.CompletedTask;
    }

    protected virtual IObservable<bool> CanExecuteYes() => Observable.Return(true);

    protected virtual void OnNo()
    {
        CloseModal();
    }

    protected virtual IObservable<bool> CanExecuteNo() => Observable.Return(true);

    protected virtual void OnCancel()
    {
        CloseModal();
    }

    protected virtual IObservable<bool> CanExecuteCancel() => Observable.Return(true);

    protected virtual void OnClose()
    {
        CloseModal();
    }

    /// <summary>
    /// Publishes default(TResult), which is null for reference or nullable result types such as
    /// bool?.
    /// </summary>
    protected void CloseModal()
    {
        SetModalResult(default!);
    }

    protected virtual IObservable<bool> CanExecuteClose() => Observable.Return(true);

    #endregion IModalViewModel

    #endregion Implemented interface members

    #region Protected methods

    /// <summary>
    /// This is a no-op while the Result subject has not been created.
    /// </summary>
    protected void SetModalResult(TResult? resultValue)
    {
        _result?.OnNext(resultValue!);
    }

    #endregion Protected methods
}
