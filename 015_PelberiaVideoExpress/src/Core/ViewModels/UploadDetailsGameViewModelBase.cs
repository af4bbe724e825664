/*
 * Shared base for the game-detail screens. It holds the navigation, upload and data services, the
 * comment text and the back, continue and cancel commands. Derived classes supply the route
 * segment and StartUpload, which Continue invokes. They can also override
 * CreateCanContinueObservable to decide when Continue is enabled.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using Splat;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using static System.CommonContract;

namespace Pelberia.VideoExpress.Core.ViewModels
{
	public abstract class UploadDetailsGameViewModelBase : ReactiveObject, IRoutableViewModel
	{
		protected readonly INavigationService _navigation;
		protected readonly IUploadService _uploadService;
		protected readonly IDataService _dataService;

		public abstract string UrlPathSegment { get; }
		protected abstract void StartUpload();

		protected UploadDetailsGameViewModelBase(
			IScreen screen,
			INavigationService navigation,
			IUploadService uploadService,
			IDataService dataService)
		{
			RequiresArgumentNotNull(screen != null, nameof(screen));
			RequiresArgumentNotNull(navigation != null, nameof(navigation));
			RequiresArgumentNotNull(uploadService != null, nameof(uploadService));
			RequiresArgumentNotNull(dataService != null, nameof(dataService));

			_navigation = navigation;
			_uploadService = uploadService;
			_dataService = dataService;

			HostScreen = screen;
			NavigateBackCommand = ReactiveCommand.CreateFromTask(navigation.NavigateBack);
			// CreateCanContinueObservable is virtual and is called here, during base construction.
			// Derived field initializers have already run at this point, but derived constructor
			// bodies have not, so overrides must not use fields those bodies assign.
			ContinueCommand = ReactiveCommand.Create(StartUpload, CreateCanContinueObservable());
			// Cancel skips any intermediate upload screens and returns straight to the home
			// screen.
			CancelCommand = ReactiveCommand.Create(() => navigation.NavigateBackTo<HomeScreenViewModel>());
		}

		public ICommand NavigateBackCommand { get; }
		public ICommand ContinueCommand { get; }
		public ICommand CancelCommand { get; }
		public IScreen HostScreen { get; }

		private string _CommentText;

		public string CommentText
		{
			get => _CommentText;
			set => this.RaiseAndSetIfChanged(ref _CommentText, value);
		}

		/// <summary>
		/// A BehaviorSubject replays its current value to each new subscriber, so by default
		/// Continue is enabled at once and stays enabled.
		/// </summary>
		protected virtual IObservable<bool> CreateCanContinueObservable()
			=> new BehaviorSubject<bool>(true);
	}
}
