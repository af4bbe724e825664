/*
 * Collects the extra facts a high-school game upload needs (home and away scores, jersey values,
 * which team is home, halves or quarters, and an acknowledgement) and folds them into the comment
 * text before queuing the upload. Every input setter raises CanContinue, and the base class turns
 * that property into the Continue command's enabled state through CreateCanContinueObservable. The
 * paired flags IsHomeTeamA/IsHomeTeamB and IsStructureHalves/IsStructureQuarters behave like radio
 * groups. Game details come either straight from the navigation parameter or, under the legacy
 * API, from an asynchronous lookup by game ID.
 */
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;
using System.Linq;
using ReactiveUI;
using System.Reactive.Linq;
using System;
using System.Windows.Input;
using Pelberia.VideoExpress.Core.Resources;
using System.Diagnostics;

namespace Pelberia.VideoExpress.Core.ViewModels
{
	public sealed class UploadDetailsGameHighSchoolViewModel : UploadDetailsGameViewModelBase, IRoutableViewModelWithParameter<UploadConfiguration>
	{
		private readonly IUserService _userService;

		private GameModel _GameDetails;
		private bool _IsHomeTeamA;
		private bool _IsHomeTeamB;
		private string _ScoreHome;
		private string _ScoreAway;
		private string _JerseyHome;
		private string _JerseyAway;
		private bool _IsStructureHalves;
		private bool _IsStructureQuarters;
		private bool _IsAcknowledged;

		public UploadDetailsGameHighSchoolViewModel(
			IScreen screen,
			INavigationService navigation,
			IUploadService uploadService,
			IUserService userService,
			IDataService dataService)
			: base(screen, navigation, uploadService, dataService)
		{
			_userService = userService;

			HelpLinkCommand = ReactiveCommand.Create(GoToHelpLink);
		}

		private void GoToHelpLink()
		{
			Process.Start(Master.HighSchool_HelpLink_Url);
		}

		public ICommand HelpLinkCommand { get; }

		public GameModel GameDetails
		{
			get => _GameDetails;
			set
			{
				this.RaiseAndSetIfChanged(ref _GameDetails, value);
				// CanContinue is computed rather than stored, so every setter must raise it or the
				// Continue button would keep a stale enabled state.
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public bool IsHomeTeamA
		{
			get => _IsHomeTeamA;
			set
			{
				this.RaiseAndSetIfChanged(ref _IsHomeTeamA, value);
				this.RaisePropertyChanged(nameof(CanContinue));
				// Setting A to true sets B to false. B's setter then sees false and does not touch
				// A, so the mutual clearing stops after one step.
				if (value)
				{
					IsHomeTeamB = false;
				}
			}
		}

		public bool IsHomeTeamB
		{
			get => _IsHomeTeamB;
			set
			{
				this.RaiseAndSetIfChanged(ref _IsHomeTeamB, value);
				this.RaisePropertyChanged(nameof(CanContinue));
				if (value)
				{
					IsHomeTeamA = false;
				}
			}
		}

		public string ScoreHome
		{
			get => _ScoreHome;
			set
			{
				this.RaiseAndSetIfChanged(ref _ScoreHome, value);
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public string ScoreAway
		{
			get => _ScoreAway;
			set
			{
				this.RaiseAndSetIfChanged(ref _ScoreAway, value);
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public string JerseyHome
		{
			get => _JerseyHome;
			set
			{
				this.RaiseAndSetIfChanged(ref _JerseyHome, value);
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public string JerseyAway
		{
			get => _JerseyAway;
			set
			{
				this.RaiseAndSetIfChanged(ref _JerseyAway, value);
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public bool IsStructureHalves
		{
			get => _IsStructureHalves;
			set
			{
				this.RaiseAndSetIfChanged(ref _IsStructureHalves, value);
				this.RaisePropertyChanged(nameof(CanContinue));
				// This clears the other structure flag in the same way as the home-team pair, so
				// at most one of halves and quarters is true.
				if (value)
				{
					IsStructureQuarters = false;
				}
			}
		}

		public bool IsStructureQuarters
		{
			get => _IsStructureQuarters;
			set
			{
				this.RaiseAndSetIfChanged(ref _IsStructureQuarters, value);
				this.RaisePropertyChanged(nameof(CanContinue));
				if (value)
				{
					IsStructureHalves = false;
				}
			}
		}

		public bool IsAcknowledged
		{
			get => _IsAcknowledged;
			set
			{
				this.RaiseAndSetIfChanged(ref _IsAcknowledged, value);
				this.RaisePropertyChanged(nameof(CanContinue));
			}
		}

		public override string UrlPathSegment => "Upload/DetailsGameHighSchool";

		private UploadConfiguration _parameter;

		public UploadConfiguration Parameter
		{
			get => _parameter;
			set
			{
				// The reference check stops a repeated assignment of the same configuration from
				// starting the game lookup again.
				if (_parameter != value)
				{
					this.RaiseAndSetIfChanged(ref _parameter, value);
					if (Parameter?.Game != null)
					{
						// Under the legacy API, only GameID is taken from the passed game and the
						// full details are fetched again. Otherwise the passed GameModel is used
						// as it stands.
						if (_userService.UseLegacyAPI)
						{
							Initialize(Parameter.Game.GameID);
						}
						else
						{
							GameDetails = Parameter.Game;
						}
					}
				}
			}
		}

		protected override void StartUpload()
		{
			var param = Parameter;
			if (param == null)
			{
				return;
			}

			param.CommentText = GenerateHighSchoolCommentText();
			_uploadService.CreateUpload(param);
			_navigation.NavigateBackTo<HomeScreenViewModel>();
		}

		/// <summary>
		/// The base constructor calls this method before this class's constructor body runs, so it
		/// must not depend on _userService or HelpLinkCommand. WhenAnyValue only tracks CanContinue
		/// because every input setter raises it.
		/// </summary>
		protected override IObservable<bool> CreateCanContinueObservable()
			=> this.WhenAnyValue(vm => vm.CanContinue);

		public bool CanContinue
		{
			get
			{
				int number;
				// Both scores must parse as integers, and the parsed values are discarded. For
				// example, "12" and "-3" pass, while "", null and "12.5" fail.
				if (!int.TryParse(ScoreHome, out number))
				{
					return false;
				}

				if (!int.TryParse(ScoreAway, out number))
				{
					return false;
				}

				if (string.IsNullOrWhiteSpace(JerseyHome))
				{
					return false;
				}
				
				if (string.IsNullOrWhiteSpace(JerseyAway))
				{
					return false;
				}

				if (!IsStructureHalves && !IsStructureQuarters)
				{
					return false;
				}

				if (GameDetails == null)
				{
					return false;
				}

				if (!IsHomeTeamA && !IsHomeTeamB)
				{
					return false;
				}

				if (!IsAcknowledged)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// The arguments fill the template's indices 0 through 6 in order: comment, home score,
		/// away score, home team name, home jersey, away jersey, and the halves or quarters label.
		/// StartUpload only reaches here through Continue, which CanContinue gates.
		/// </summary>
		private string GenerateHighSchoolCommentText()
		{
			return string.Format(Master.HighSchool_CommentTemplate,
				CommentText,
				ScoreHome.ToString(),
				ScoreAway.ToString(),
				GenerateHomeTeamName(),
				JerseyHome.ToString(),
				JerseyAway.ToString(),
				IsStructureHalves ? Master.HighSchool_Halves : Master.HighSchool_Quarters);
		}

		/// <summary>
		/// The Parameter setter does not wait for this call, so GameDetails is set later and
		/// CanContinue stays false until then. If the lookup returns no game, FirstOrDefault leaves
		/// GameDetails null.
		/// </summary>
		private async void Initialize(int gameID)
		{
			var game = (await _dataService.GetGameDetails(gameID)).FirstOrDefault();
			GameDetails = game;
		}

		/// <summary>
		/// The short abbreviation is preferred, and the plain one is used only when the short one
		/// is null. For example, AbbrShortNameB null with AbbrB "XYZ" gives "XYZ". With neither
		/// flag set, the A side is returned.
		/// </summary>
		private string GenerateHomeTeamName()
		{
			if (IsHomeTeamB)
			{
				return GameDetails?.AbbrShortNameB ?? GameDetails?.AbbrB;
			}
			else
			{
				return GameDetails?.AbbrShortNameA ?? GameDetails?.AbbrA;
			}
		}
	}
}
