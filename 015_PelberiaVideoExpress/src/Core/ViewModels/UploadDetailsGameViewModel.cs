/*
 * Handles the detail step for an ordinary game upload. It keeps HD and TV options (HD on and TV
 * off at first) alongside the base class's comment text. On Continue it copies all three onto the
 * navigation parameter, queues the upload and returns to the home screen. It keeps the base
 * class's default gating, so Continue is enabled from the start.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Serilog;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using static System.CommonContract;

namespace Pelberia.VideoExpress.Core.ViewModels
{
	public sealed class UploadDetailsGameViewModel : UploadDetailsGameViewModelBase, IRoutableViewModelWithParameter<UploadConfiguration>
	{
		private readonly IUserService _userService;
		private readonly ISportConfigService _sportConfigService;

		public UploadDetailsGameViewModel(
			IScreen screen,
			INavigationService navigation,
			IUploadService uploadService,
			IUserService userService,
			IDataService dataService,
			ISportConfigService sportConfigService)
			: base(screen, navigation, uploadService, dataService)
		{
			RequiresArgumentNotNull(userService != null, nameof(userService));

			_userService = userService;
			_sportConfigService = sportConfigService;
		}

		private bool _IsHD = true;

		public bool IsHD
		{
			get => _IsHD;
			set => this.RaiseAndSetIfChanged(ref _IsHD, value);
		}

		private bool _IsTV = false;

		public bool IsTV
		{
			get => _IsTV;
			set => this.RaiseAndSetIfChanged(ref _IsTV, value);
		}

		public override string UrlPathSegment => "Upload/DetailsGame";

		private UploadConfiguration _parameter;

		public UploadConfiguration Parameter
		{
			get => _parameter;
			set
			{
				if (_parameter != value)
				{
					this.RaiseAndSetIfChanged(ref _parameter, value);
				}
			}
		}

		/// <summary>
		/// With no parameter, Continue does nothing: no upload is created and the view stays where
		/// it is.
		/// </summary>
		protected override void StartUpload()
		{
			var param = Parameter;
			if (param == null)
			{
				return;
			}

			// The configuration received through navigation is changed in place, so that same
			// instance reaches CreateUpload carrying these values.
			param.CommentText = CommentText;
			param.IsHD = IsHD;
			param.IsTV = IsTV;

			_uploadService.CreateUpload(param);
			_navigation.NavigateBackTo<HomeScreenViewModel>();
		}
	}
}
