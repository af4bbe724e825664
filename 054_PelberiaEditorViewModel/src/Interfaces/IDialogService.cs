/*
 * Drives dialog navigation. A dialog is opened from an instance, from a factory function or by its
 * type alone, and closed with GoBack, optionally with a result. The service also exposes the
 * dependency injection container, window position storage, a stream of the dialogs navigated to,
 * all open dialogs and the current navigation stack item. It offers name-entry helpers and an
 * async shutdown.
 */
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IDialogService
    {
        IDependencyInjectionContainer Container { get; }
        IWindowPositionRepository WindowPositionRepository { get; }
        IObservable<DialogViewModel> Navigated { get; }

        void GoBack(DialogViewModel dialog, bool? dialogResult = null);

        /// <summary>
        /// The async form returns the same view model it is given; pausing playback, a callback on
        /// return and a parent dialog are all optional.
        /// </summary>
        Task<TViewModel> NavigateToAsync<TViewModel>(TViewModel dialog, bool pausePlayback = false, Action<TViewModel>? onNavigatedBack = null, DialogViewModel? parentDialog = null) where TViewModel : DialogViewModel;

        void NavigateTo<TViewModel>(Func<TViewModel> getViewModel, bool pausePlayback = false, Action<TViewModel>? onNavigatedBack = null, DialogViewModel? source = null, Action<TViewModel>? onDialogShow = null) where TViewModel : DialogViewModel;
        void NavigateTo<TViewModel>(bool pausePlayback = false, Action<TViewModel>? onNavigatedBack = null, DialogViewModel? parentDialog = null) where TViewModel : DialogViewModel;

        /// <summary>
        /// Both name-entry helpers pause playback by default and return a nullable string.
        /// </summary>
        Task<string?> OpenEnterNameDialogAsync(EnterNameDialogViewModel vm, bool pausePlayback = true, DialogViewModel? parentDialog = null);

        Task<string?> OpenEnterUserTagNameDialogAsync(EnterUserTagNameDialogViewModel vm, bool pausePlayback = true, DialogViewModel? parentDialog = null);

        Task<bool> Shutdown();

		IEnumerable<DialogViewModel> GetAllDialogs();

        NavigationStackItem GetCurrentNavigationItem();
    }
}
