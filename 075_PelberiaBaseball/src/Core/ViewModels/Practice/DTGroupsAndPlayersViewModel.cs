/*
 * Builds a fixed, in-memory practice session for display: a bullpen session with five groups that
 * each hold the same three players, plus three bullpen group rows. Nothing is loaded or saved. The
 * only live behaviour is that choosing a group raises a change notification for the player list,
 * so a bound view refreshes the players it shows.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
namespace Pelberia.Baseball.Core.ViewModels.Practice
{
	public class DTGroupsAndPlayersViewModel : ReactiveObject
	{
		private readonly PracticeSession _prSession;

		private PracticeSessionGroup _selectedPracticeSessionGroup;

		public DTGroupsAndPlayersViewModel()
		{
			_prSession = new PracticeSession(PracticeSessionType.Bullpen);
			// Group indexes run from 0 to 4, and each group gets its own new Player instances, all
			// with an empty id.
			for (int i = 0; i < 5; i++)
			{
				PracticeSessionGroup practiceSessionGroup = new PracticeSessionGroup(_prSession, i);
				practiceSessionGroup.Players.Add(new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Alex", "Norland", 0, 0, null, 0, 0, null, null, null, null, 0, null));
				practiceSessionGroup.Players.Add(new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Sam", "Brook", 0, 0, null, 0, 0, null, null, null, null, 0, null));
				practiceSessionGroup.Players.Add(new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Chris", "Tamber", 0, 0, null, 0, 0, null, null, null, null, 0, null));
				_prSession.AddGroup(practiceSessionGroup);
			}
			// WhenAnyValue emits the current value when subscribed, and Skip(1) drops that initial
			// null, so PlayersInSelectedGroup is only announced on a real selection change.
			this.WhenAnyValue((DTGroupsAndPlayersViewModel x) => x.SelectedPracticeSessionGroup).Skip(1).Subscribe(delegate
			{
				this.RaisePropertyChanged("PlayersInSelectedGroup");
			});
			BullpenGroups = new List<BullpenGroup>
			{
				new BullpenGroup(1, new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Alex", "Norland", 0, 0, null, 0, 0, null, null, null, null, 0, null), 11),
				new BullpenGroup(2, new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Sam", "Brook", 0, 0, null, 0, 0, null, null, null, null, 0, null), 22),
				new BullpenGroup(3, new Player(EntityId.Empty, DbConstants.Sports.Baseball, "Chris", "Tamber", 0, 0, null, 0, 0, null, null, null, null, 0, null), 33)
			};
		}

		public PracticeSession Model => _prSession;

		public PracticeSessionGroup SelectedPracticeSessionGroup
		{
			get
			{
				return _selectedPracticeSessionGroup;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _selectedPracticeSessionGroup, value, "SelectedPracticeSessionGroup");
			}
		}

		/// <summary>
		/// Reads the session's groups directly, so any group added to Model appears here too.
		/// </summary>
		public IEnumerable<PracticeSessionGroup> Groups => _prSession.Groups;

		/// <summary>
		/// Returns null when no group is selected, so a bound list shows nothing instead of
		/// throwing.
		/// </summary>
		public IEnumerable<Player> PlayersInSelectedGroup => SelectedPracticeSessionGroup?.Players;

		public IEnumerable<BullpenGroup> BullpenGroups { get; }
	}
}
