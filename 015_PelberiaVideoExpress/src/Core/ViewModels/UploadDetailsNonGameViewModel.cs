/*
 * Detail step for non-game uploads. It receives the configuration holding the picked files and
 * lets the user set an upload name and a comment. On Continue it copies both onto the
 * configuration, queues the upload and returns to the home screen. When exactly one file was
 * picked, the name is filled in beforehand from that file's name.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using static System.CommonContract;

namespace Pelberia.VideoExpress.Core.ViewModels
{
	public sealed class UploadDetailsNonGameViewModel : ReactiveObject, IRoutableViewModelWithParameter<UploadConfiguration>
	{
		private readonly INavigationService _navigation;
		private readonly IUserPreferencesService _userPreferences;
		private readonly IFileSystemService _fileSystem;
		private readonly IUploadService _uploadService;

		public UploadDetailsNonGameViewModel(
			IScreen screen,
			INavigationService navigation,
			IUserPreferencesService userPreferences,
			IFileSystemService fileSystem,
			IUploadService uploadService)
		{
			RequiresArgumentNotNull(screen != null, nameof(screen));
			RequiresArgumentNotNull(navigation != null, nameof(navigation));
			RequiresArgumentNotNull(userPreferences != null, nameof(userPreferences));
			RequiresArgumentNotNull(fileSystem != null, nameof(fileSystem));

			_navigation = navigation;
			_userPreferences = userPreferences;
			_fileSystem = fileSystem;
			_uploadService = uploadService;

			HostScreen = screen;
			// Back returns one step, while Cancel returns all the way to the home screen.
			NavigateBackCommand = ReactiveCommand.Create(navigation.NavigateBack);
			ContinueCommand = ReactiveCommand.CreateFromTask(StartUpload);
			CancelCommand = ReactiveCommand.Create(() => navigation.NavigateBackTo<HomeScreenViewModel>());
		}

		public ICommand NavigateBackCommand { get; }
		public ICommand ContinueCommand { get; }
		public ICommand CancelCommand { get; }

		private string _UploadName;

		public string UploadName
		{
			get => _UploadName;
			set => this.RaiseAndSetIfChanged(ref _UploadName, value);
		}

		private string _CommentText;

		public string CommentText
		{
			get => _CommentText;
			set => this.RaiseAndSetIfChanged(ref _CommentText, value);
		}

		public string UrlPathSegment => "Upload/DetailsNonGame";
		public IScreen HostScreen { get; }

		private UploadConfiguration _Parameter;

		public UploadConfiguration Parameter
		{
			get => _Parameter;
			set
			{
				// The setter raises no change notification for Parameter itself. Only the
				// UploadName assignment below notifies bindings.
				_Parameter = value;
				// With zero files or several files, UploadName keeps its current value. With one
				// file, say a path ending in "drill.mp4", it becomes "drill.mp4", without the
				// directory.
				if (_Parameter != null
					&& _Parameter.Files != null
					&& _Parameter.Files.Length == 1)
				{
					UploadName = Path.GetFileName(_Parameter.Files[0]);
				}
			}
		}

		/// <summary>
		/// With no parameter, nothing is uploaded and navigation does not change.
		/// </summary>
		private async Task StartUpload()
		{
			var param = Parameter;
			if (param == null)
			{
				return;
			}

			// The user's current name and comment overwrite those fields on the shared
			// configuration instance just before it is handed to CreateUpload.
			param.CommentText = CommentText;
			param.UploadName = UploadName;
			_uploadService.CreateUpload(param);
			_navigation.NavigateBackTo<HomeScreenViewModel>();
		}
	}
}
