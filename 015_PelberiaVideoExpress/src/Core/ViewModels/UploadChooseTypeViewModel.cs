/*
 * Runs the first step of the upload flow, where the user picks which kind of upload to make. The
 * game, box-score and roster commands all open UploadChooseGameViewModel, each passing a different
 * UploadType. The non-game command builds its own configuration and walks the reminder,
 * instruction and file-picker steps. The sport-dependent values (BoxScoreText, IsBaseball,
 * IsDefault, IsRoster) are worked out again on every read from the current preferences and league
 * check, and are re-raised on activation so that bound views refresh.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using static System.CommonContract;

namespace Pelberia.VideoExpress.Core.ViewModels
{
	public sealed class UploadChooseTypeViewModel : ReactiveObject, IRoutableViewModel, IActivatableViewModel
	{
		private readonly INavigationService _navigation;
		private readonly IUserPreferencesService _userPreferences;
		private readonly IFileSystemService _fileSystem;
		private readonly IUserService _userService;
		private readonly ISportConfigService _sportConfigService;
		public ViewModelActivator Activator { get; } = new ViewModelActivator();

		public UploadChooseTypeViewModel(
			IScreen screen,
			INavigationService navigation,
			IUserPreferencesService userPreferences,
			IFileSystemService fileSystem,
			IUserService userService,
			ISportConfigService sportConfigService)
		{
			RequiresArgumentNotNull(screen != null, nameof(screen));
			RequiresArgumentNotNull(navigation != null, nameof(navigation));
			RequiresArgumentNotNull(userPreferences != null, nameof(userPreferences));
			RequiresArgumentNotNull(fileSystem != null, nameof(fileSystem));

			_navigation = navigation;
			_userPreferences = userPreferences;
			_fileSystem = fileSystem;
			_userService = userService;
			_sportConfigService = sportConfigService;

			HostScreen = screen;
			NewGameUploadCommand = ReactiveCommand.Create(() => navigation.NavigateTo<UploadChooseGameViewModel, UploadType>(UploadType.Game));
			BoxScoreOrPlayByPlayCommand = ReactiveCommand.Create(() => navigation.NavigateTo<UploadChooseGameViewModel, UploadType>(UploadType.BoxScoreOrPlayByPlay));
			RosterCommand = ReactiveCommand.Create(() => navigation.NavigateTo<UploadChooseGameViewModel, UploadType>(UploadType.Roster));
			// CreateFromTask keeps the command running until the file picker's await finishes, and
			// ReactiveCommand reports CanExecute false while it runs, so a second click cannot
			// start a second picker.
			NewNonGameUploadCommand = ReactiveCommand.CreateFromTask(NavigateToNonGameUpload);
			NavigateBackCommand = ReactiveCommand.Create(navigation.NavigateBack);

			this.WhenActivated(OnActivated);
		}
		
		public ICommand NewGameUploadCommand { get; }
		public ICommand BoxScoreOrPlayByPlayCommand { get; }
		public ICommand RosterCommand { get; }
		public ICommand NewNonGameUploadCommand { get; }
		public ICommand NavigateBackCommand { get; }

		/// <summary>
		/// Only Basketball and Softball get the combined box-score/play-by-play label. Every other
		/// sport, Baseball included, gets an empty string.
		/// </summary>
		public string BoxScoreText
		{
			get
			{
				switch (_userPreferences.Sport)
				{
					case Sport.Basketball:
					case Sport.Softball:
						return Master.BoxScorePlayByPlay;

					default:
						return string.Empty;
				}
			}
		}

		public string UrlPathSegment => "Upload/ChooseType";
        public IScreen HostScreen { get; }
		/// <summary>
		/// Exactly one of IsBaseball, IsRoster and IsDefault is true. For Baseball, IsRoster is
		/// forced false. Otherwise IsRoster follows the league check and IsDefault is its negation,
		/// so a basketball user outside a high-school league gets IsDefault true.
		/// </summary>
		public bool IsDefault => !IsBaseball && !IsRoster;
		public bool IsBaseball
		{
			get
			{
				switch (_userPreferences.Sport)
				{
					case Sport.Baseball:
						return true;

					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Because !IsBaseball is tested first, a baseball user never reaches the Credential or
		/// league lookup.
		/// </summary>
		public bool IsRoster => !IsBaseball && _sportConfigService.IsHighSchoolBasketballLeague(_userService.Credential.CustomerLeagueID);

		/// <summary>
		/// The sport preference can change while this view model is cached, so the sport-derived
		/// values are re-raised on every activation, including IsDefault and IsRoster.
		/// </summary>
		private void OnActivated(CompositeDisposable a)
		{
			this.RaisePropertyChanged(nameof(BoxScoreText));
			this.RaisePropertyChanged(nameof(IsBaseball));
			this.RaisePropertyChanged(nameof(IsDefault));
			this.RaisePropertyChanged(nameof(IsRoster));
		}

		/// <summary>
		/// A non-game upload starts with no game. The reminders screen comes first unless the user
		/// opted out of it, then the instructions screen unless they opted out of that too. Only
		/// when both are suppressed does this method open the file picker itself.
		/// </summary>
		private async Task NavigateToNonGameUpload()
		{
			var config = new UploadConfiguration
			{
				Type = UploadType.NonGame,
				Game = null
			};

			if (_userPreferences.DoNotShowUploadRemindersAgain)
			{
				if (_userPreferences.DoNotShowUploadInstructionsAgain)
				{
					config.Files = await _fileSystem.OpenFiles(config.Type);
					// When the picker yields no files, for example because the user cancelled, no
					// navigation happens and the user stays on this screen.
					if (Helpers.Any(config.Files))
					{
						_navigation.NavigateTo<UploadDetailsNonGameViewModel, UploadConfiguration>(config);
					}
				}
				else
				{
					_navigation.NavigateTo<UploadInstructionsViewModel, UploadConfiguration>(config);
				}
			}
			else
			{
				_navigation.NavigateTo<UploadRemindersViewModel, UploadConfiguration>(config);
			}
		}
	}
}
