using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Services;

/// <summary>
/// The dialog navigation of <see cref="IDialogService"/>: each dialog shown is pushed on the
/// navigation stack of its window, and going back closes it, resumes playback paused for it and
/// runs its back action. The window for a view model comes from <see cref="GetDialogWindow{TViewModel}"/>.
/// </summary>
public abstract class DialogServiceBase : IDialogService
{
    private readonly IEventManager _eventManager;
    private readonly IDispatcher _dispatcher;
    private readonly Subject<DialogViewModel> _navigated = new();

    protected DialogServiceBase(IEventManager eventsManager, IDialogLocator locator,
        IDispatcher dispatcher, IDependencyInjectionContainer container,
        IWindowPositionRepository windowPositionRepository)
    {
        _eventManager = eventsManager;
        _dispatcher = dispatcher;
        DialogLocator = locator;
        Container = container;
        WindowPositionRepository = windowPositionRepository;
    }

    protected IDialogLocator DialogLocator { get; }

    protected NavigationStack NavigationStack { get; } = new();

    public IDependencyInjectionContainer Container { get; }

    public IWindowPositionRepository WindowPositionRepository { get; }

    public IObservable<DialogViewModel> Navigated => _navigated;

    /// <summary>
    /// Creates the window that shows the view model.
    /// </summary>
    protected abstract IDialogWindow GetDialogWindow<TViewModel>(TViewModel viewModel, DialogViewModel? parentDialog)
        where TViewModel : DialogViewModel;

    public Task<TViewModel> NavigateToAsync<TViewModel>(TViewModel dialog, bool pausePlayback = false,
        Action<TViewModel>? onNavigatedBack = null, DialogViewModel? parentDialog = null) where TViewModel : DialogViewModel
    {
        var completion = new TaskCompletionSource<TViewModel>(TaskCreationOptions.RunContinuationsAsynchronously);
        OnUIThread(() =>
        {
            try
            {
                Show(dialog, pausePlayback, onNavigatedBack, parentDialog, completion);
            }
            catch (Exception e)
            {
                completion.TrySetException(e);
            }
        });
        return completion.Task;
    }

    public void NavigateTo<TViewModel>(Func<TViewModel> getViewModel, bool pausePlayback = false,
        Action<TViewModel>? onNavigatedBack = null, DialogViewModel? source = null,
        Action<TViewModel>? onDialogShow = null) where TViewModel : DialogViewModel
    {
        OnUIThread(() =>
        {
            var dialog = getViewModel();
            Show(dialog, pausePlayback, onNavigatedBack, source, new TaskCompletionSource<TViewModel>());
            onDialogShow?.Invoke(dialog);
        });
    }

    public void NavigateTo<TViewModel>(bool pausePlayback = false, Action<TViewModel>? onNavigatedBack = null,
        DialogViewModel? parentDialog = null) where TViewModel : DialogViewModel
    {
        NavigateTo(() => Container.CreateInstance<TViewModel>(), pausePlayback, onNavigatedBack, parentDialog);
    }

    public void GoBack(DialogViewModel dialog, bool? dialogResult = null)
    {
        OnUIThread(() => Close(dialog));
    }

    public async Task<string?> OpenEnterNameDialogAsync(EnterNameDialogViewModel vm, bool pausePlayback = true, DialogViewModel? parentDialog = null)
    {
        await NavigateToAsync(vm, pausePlayback, null, parentDialog);
        return vm.Accepted ? vm.Name : null;
    }

    public async Task<string?> OpenEnterUserTagNameDialogAsync(EnterUserTagNameDialogViewModel vm, bool pausePlayback = true, DialogViewModel? parentDialog = null)
    {
        await NavigateToAsync(vm, pausePlayback, null, parentDialog);
        return vm.Accepted ? vm.GetComposedName() : null;
    }

    /// <summary>
    /// Asks every open dialog, topmost first, whether it may close; when all agree they are closed.
    /// The main window (the first window shown, the one the others stand on) stays open.
    /// </summary>
    public async Task<bool> Shutdown()
    {
        var mainWindow = NavigationStack.GetWindows().FirstOrDefault()?.ViewModel;
        var dialogs = GetAllDialogs().Where(vm => vm != mainWindow).Reverse().ToList();
        foreach (var dialog in dialogs)
        {
            if (!await dialog.OnClosing())
                return false;
        }

        foreach (var dialog in dialogs)
            GoBack(dialog);

        return true;
    }

    public IEnumerable<DialogViewModel> GetAllDialogs() => NavigationStack.GetDialogViewModels().Where(vm => vm != null).ToList();

    public NavigationStackItem GetCurrentNavigationItem() => NavigationStack.GetCurrentItem();

    private void Show<TViewModel>(TViewModel dialog, bool pausePlayback, Action<TViewModel>? onNavigatedBack,
        DialogViewModel? parentDialog, TaskCompletionSource<TViewModel> completion) where TViewModel : DialogViewModel
    {
        // A dialog of the same kind that is already open is brought forward instead of opened twice.
        var open = NavigationStack.GetItem(item => item.ViewModel != null && item.ViewModel.IsDuplicateInNavigation(dialog));
        if (open != null)
        {
            open.Dialog.Activate();
            completion.TrySetResult(dialog);
            return;
        }

        if (parentDialog != null)
            dialog.Parent = parentDialog;
        dialog.Closing = false;

        var window = GetDialogWindow(dialog, parentDialog);
        var item = new NavigationStackItem(window, dialog)
        {
            BackAction = () =>
            {
                onNavigatedBack?.Invoke(dialog);
                completion.TrySetResult(dialog);
            },
            ResumePlayback = pausePlayback
        };

        if (pausePlayback)
            _eventManager.Raise<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEvent.EnterStatefulPause(PauseSourceId(dialog)));

        NavigationStack.Add(item, parentDialog);
        window.ShowDialog();
        _navigated.OnNext(dialog);
    }

    private void Close(DialogViewModel dialog)
    {
        var item = NavigationStack.GetItem(i => i.ViewModel == dialog);
        if (item == null || item.IsDisposing)
            return;
        item.IsDisposing = true;

        // Dialogs opened from this one go first.
        foreach (var child in GetAllDialogs().Where(vm => vm.Parent == dialog).Reverse().ToList())
            Close(child);

        dialog.Closing = true;
        NavigationStack.Remove(item);
        item.Dialog.Close(false);

        if (item.ResumePlayback)
            _eventManager.Raise<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEvent.ExitStatefulPause(PauseSourceId(dialog)));

        item.BackAction?.Invoke();

        var current = NavigationStack.GetCurrentItem()?.ViewModel;
        if (current != null)
            _navigated.OnNext(current);
    }

    private static string PauseSourceId(DialogViewModel dialog) => $"Dialog{dialog.GetHashCode()}";

    private void OnUIThread(Action action)
    {
        if (_dispatcher == null || _dispatcher.CheckAccess())
            action();
        else
            _dispatcher.Invoke(action);
    }
}
