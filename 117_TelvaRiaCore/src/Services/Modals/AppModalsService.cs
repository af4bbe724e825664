/*
 * Opens modal dialogs by resolving their view models from a dependency resolver, publishing each
 * one to an observable stream that a view layer can subscribe to, and awaiting the dialog. Every
 * public Open method forwards to one of four private ShowModal overloads, picked by whether the
 * dialog takes an input and whether it produces a result. Each overload starts the view model's
 * navigation, publishes it, then awaits navigation and, last, the close or the result. Until the
 * stream is first read the subject is null, so published view models are dropped.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using Pelberia.Common;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.Modals
{
    /// <summary>
    /// Implementation of IAppModalsService for handling modal dialogs and user confirmations.
    /// </summary>
    public class AppModalsService : IAppModalsServiceInternal, IAppModalsService
    {
        /// <summary>
        /// Source of every modal view model; each ShowModal call does a fresh lookup here, so
        /// whether a dialog gets a new instance depends on how its type is registered.
        /// </summary>
        private readonly IReadonlyDependencyResolver _dependencyResolver;
        /// <summary>
        /// Created lazily by ShowModalView, so ShowModal only publishes once some caller has read
        /// that property.
        /// </summary>
        private ISubject<IModalViewModelBase> _showModalView;

        /// <summary>
        /// Initialize new instance of AppModalService.
        /// </summary>
        public AppModalsService(IReadonlyDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// A ScheduledSubject on the main-thread scheduler delivers view models to subscribers on
        /// the UI thread even when ShowModal runs on another thread.
        /// </summary>
        IObservable<IModalViewModelBase> IAppModalsServiceInternal.ShowModalView =>
            _showModalView ?? (_showModalView = new ScheduledSubject<IModalViewModelBase>(RxApp.MainThreadScheduler));

        /// <summary>
        /// Takes no input, so it uses the overload that runs navigation only if the view model is
        /// an INavigationTargetAsync, and completes with the parameters the editor yields.
        /// </summary>
        public async Task<VideoEditorParams> OpenVideoEditorParamsModal()
        {
            return await ShowModal<ViewModels.Video.EditorParamsViewModel, VideoEditorParams>();
        }

        public async Task OpenPrintTagReportToPdf(TagReportPdfArgs pdfContext)
        {
            await ShowModal<PrintTagReportsViewModel, TagReportPdfArgs>(pdfContext);
        }

        public async Task OpenPrintMultigameToPdf(MultigamePdfArgs pdfContext)
        {
            await ShowModal<PrintMultigameViewModel, MultigamePdfArgs>(pdfContext);
        }

        public async Task OpenTagsByGames()
        {
            await ShowModal<TagsByGamesViewModel>();
        }

        public async Task OpenGamesGroups(CustomerTagArgs args)
        {
            await ShowModal<GamesGroupsViewModel, CustomerTagArgs>(args);
        }

        public async Task OpenSingleGameTags(GameArgs args)
        {
            await ShowModal<SingleGameTagsViewModel, GameArgs>(args);
        }

        public async Task OpenReportRowEdit(ReportRowArgs editArgs)
        {
            await ShowModal<ReportRowEditViewModel, ReportRowArgs>(editArgs);
        }

        public async Task OpenSaveState(ApplicationState state)
        {
            await ShowModal<SaveStateViewModel, ApplicationState>(state);
        }

        public async Task<ResetMode> OpenResetState()
        {
            return await ShowModal<ResetStateViewModel, ResetMode>();
        }

        public async Task<ApplicationState> OpenLoadState()
        {
            return await ShowModal<LoadStateViewModel, ApplicationState>();
        }

        /// <summary>
        /// This is the only dialog that both takes an input and produces a result, so it uses the
        /// three-type-argument overload.
        /// </summary>
        public async Task<LabelsEditArgs> OpenEditLabels(ApplicationStateInfo stateInfo)
        {
            return await ShowModal<EditStateLabelsViewModel, ApplicationStateInfo, LabelsEditArgs>(stateInfo);
        }

        public async Task<GamesComparisonFilter> OpenGamesComparison()
        {
            return await ShowModal<GamesComparisonFilterViewModel, GamesComparisonFilter>();
        }

        public Task OpenAppSettings()
        {
            return ShowModal<AppSettingsViewModel>();
        }

        /// <summary>
        /// The order matters: navigation starts before publishing, so loading can run while the
        /// view shows the dialog, and the close task is taken after publishing. Awaiting initTask
        /// first means a failed initialisation throws here without waiting for the dialog to close.
        /// </summary>
        private async Task ShowModal<TViewModel, TInput>(TInput input)
            where TViewModel : IModalViewModelBase, INavigationTargetAsync<TInput>
        {
            var viewModel = GetFromContainer<TViewModel>();

            var initTask = viewModel.OnNavigatedTo(input);

            _showModalView?.OnNext(viewModel);

            var closeTask = viewModel.WaitOnCloseAsync();

            await initTask;

            await closeTask;
        }

        private async Task<TResult> ShowModal<TViewModel, TInput, TResult>(TInput input)
            where TViewModel : ModalViewModelBase<TResult>,INavigationTargetAsync<TInput>
        {
            var viewModel = GetFromContainer<TViewModel>();

            var initTask = viewModel.OnNavigatedTo(input);

            _showModalView?.OnNext(viewModel);

            var resultTask = viewModel.WaitOnResultAsync();

            await initTask;

            return await resultTask;
        }

        private async Task ShowModal<TViewModel>()
            where TViewModel : IModalViewModelBase, INavigationTargetAsync
        {
            var viewModel = GetFromContainer<TViewModel>();

            var initTask = viewModel.OnNavigatedTo();

            _showModalView?.OnNext(viewModel);

            var closeTask = viewModel.WaitOnCloseAsync();

            await initTask;

            await closeTask;
        }

        /// <summary>
        /// Unlike the other overloads, navigation is optional here: a view model that does not
        /// implement INavigationTargetAsync gets Task.CompletedTask, so only the result is awaited.
        /// </summary>
        private async Task<TResult> ShowModal<TViewModel, TResult>()
            where TViewModel : ModalViewModelBase<TResult>
        {
            var viewModel = GetFromContainer<TViewModel>();

            var initTask = Task.CompletedTask;

            if (viewModel is INavigationTargetAsync initialisableViewModel)
                initTask = initialisableViewModel.OnNavigatedTo();

            _showModalView?.OnNext(viewModel);

            var resultTask = viewModel.WaitOnResultAsync();

            await initTask;

            return await resultTask;
        }

        /// <summary>
        /// Single lookup point for all dialog view models, resolved by type alone with no contract
        /// name.
        /// </summary>
        private T GetFromContainer<T>()
        {
            return _dependencyResolver.GetService<T>();
        }
    }
}
