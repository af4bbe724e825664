/*
 * Training workout grid that adds two things to the base grid: it keeps the selected row selected
 * when the session list changes, and it loads a session's video assets itself before playing them.
 * Each play request cancels any earlier load still running. It then filters the game's assets down
 * to the chosen group, and either navigates to the video panel or shows a message when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	public class TrainingWorkoutGridViewModel : GridViewModelBase
	{
		private readonly IDataService _dataService;

		private readonly INavigationStateProvider _navigationStateProvider;

		private readonly INotificationService _notificationService;

		/// <summary>
		/// Belongs to the most recent OnPlayVideo call; it is replaced on every call and disposed
		/// with the view model.
		/// </summary>
		private CancellationTokenSource _cts;

		public TrainingWorkoutGridViewModel(IReactiveDerivedList<SelectablePracticeSessionViewModel> sessions, INotificationService notificationService, IDataService dataService, IPracticeGameStateProvider stateProvider, INavigationStateProvider navigationStateProvider)
			: base(sessions, stateProvider)
		{
			_dataService = dataService;
			_navigationStateProvider = navigationStateProvider;
			_notificationService = notificationService;
			// Before each list change the current selection is captured. After the change, the row
			// with an equal Model and the same GroupId is looked up and selected again, so the
			// selection follows the matching row even when the row object differs. Take(1) with
			// Repeat pairs one captured selection with one change and then starts over for the
			// next change.
			base.Sessions.Changing.Select((NotifyCollectionChangedEventArgs _) => SelectedPracticeSession).WhereNotNull().CombineLatest(base.Sessions.Changed)
				.Take(1)
				.Repeat()
				.SubscribeAsync(async tuple =>
				{
					SelectablePracticeSessionViewModel selectedPracticeSession = tuple.Item1;
					// Moves to the UI thread at Background priority before reading the list and
					// setting the selection.
					await Dispatcher.UIThread.InvokeAsync(delegate
					{
						SelectablePracticeSessionViewModel selectablePracticeSessionViewModel = base.Sessions.FirstOrDefault((SelectablePracticeSessionViewModel s) => s.Model.Equals(selectedPracticeSession.Model) && s.GroupId == selectedPracticeSession.GroupId);
						// If no matching row exists after the change, the earlier selection is
						// left unchanged.
						if (selectablePracticeSessionViewModel != null)
						{
							SelectedPracticeSession = selectablePracticeSessionViewModel;
						}
					}, DispatcherPriority.Background);
				})
				.DisposeWith(this);
		}

		protected internal override async Task OnPlayVideo(SelectablePracticeSessionViewModel vm)
		{
			_stateProvider.ClearGameContext.Send();
			// A newer play request cancels the previous asset load, so the late result of that
			// load is dropped by the token check below.
			if (_cts != null)
			{
				_cts.Cancel();
				_cts.Dispose();
			}
			_cts = new CancellationTokenSource();
			CancellationToken token = _cts.Token;
			PracticeSession practiceSession = vm.Model;
			// Null when no group id matches, which makes the filter below keep no assets and leads
			// to the no-video message.
			List<string> assetIds = practiceSession.Groups.FirstOrDefault((PracticeSessionGroup g) => vm.GroupId == g.Id.Id)?.AssetIds;
			IReadOnlyList<VideoAsset> assetsByGame = await _dataService.Assets.GetAssetsByGame(practiceSession, token);
			if (token.IsCancellationRequested)
			{
				return;
			}
			// Keeps only assets that have at least one angle video and whose first angle video's
			// start asset id is in the selected group's list.
			VideoAsset[] array = assetsByGame.Where((VideoAsset asset) => asset.AngleVideos.Any()).Where((VideoAsset asset) => assetIds != null && assetIds.Contains(asset.AngleVideos[0].StartAssetId)).ToArray();
			ShowVideoOptions showVideoOptions = new ShowVideoOptions
			{
				PlaylistName = practiceSession.GetPlaylistName() ?? string.Empty,
				ShowPickoff = true,
				GameType = GameType.PracticeGame,
				PracticeType = practiceSession.PracticeType
			};
			if (array.Any())
			{
				// The session is published as the current game before navigating to the video
				// panel.
				_stateProvider.Game.Send(practiceSession);
				_navigationStateProvider.GoToDataPanelVideo.Send(array, null, showVideoOptions);
			}
			else
			{
				await _notificationService.ShowMessage(global::Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets, "");
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the token source of the last play request and clears the field before the
			// base disposal runs.
			if (disposing && _cts != null)
			{
				_cts.Dispose();
				_cts = null;
			}
			base.Dispose(disposing);
		}
	}
}
