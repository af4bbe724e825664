using System;
using ReactiveUI;
using static System.ModelContract;


namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Represents an offensive runner advancing or attempting to advance a step (one base) while the ball is live - after the at-bat is completed.
	/// </summary>
	public sealed class BaseRunning : ReactiveUI.ReactiveObject, IReadOnlyBaseRunning
	{
		#region Internals
		#region .ctor -- Constructors

		internal BaseRunning(IPitchEvent pitchEvent,
			IGamePlayerShift playerShift,
			Int32 fromBase,
			Int32 toBase,
			BaseRunningType result
			)
		{
			// Must be set before PlayerShift, whose setter reads PitchEvent to check the runner's
			// team.
			PitchEvent = pitchEvent;
			PlayerShift = playerShift;
			FromBase = fromBase;
			ToBase = toBase;
			Result = result;
		}

		#endregion

		#region (internal) Properties

		/// <summary>
		/// Gets or sets the base runner's start base.
		/// </summary>
		public Int32 FromBase { get; internal set; }

		private IGamePlayerShift _playerShift;
		/// <summary>
		/// Gets or sets the runner object.
		/// </summary>
		public IGamePlayerShift PlayerShift {
			get { return _playerShift; }
			set {
				RequiresArgumentNotNull(value != null, nameof(value));
				// An unchanged value returns early without raising change notifications.
				if (_playerShift == value)
					return;

				// Only a player of this inning half's offense team may run, and the team is
				// matched by reference.
				if (!ReferenceEquals(value.GamePlayer.GameTeam, PitchEvent.AtBat.InningHalf.OffenseTeam))
					throw new GamePlayerTeamException(GamePlayerTeamException.GamePlayerTeamExceptionType.BaseRunner, $"Cannot set a defense team player ({value}) as a base runner.", nameof(value), value.ToString());
				
				_playerShift = value;
				this.RaisePropertyChanged(nameof(PlayerShift));
				// Player is derived from PlayerShift, so its listeners are notified too.
				this.RaisePropertyChanged(nameof(Player));
			}
		}
		#endregion
		#endregion


		#region IReadOnlyBaseRunning

		/// <summary>
		/// Gets or sets the base runner's end base.
		/// </summary>
		public Int32 ToBase { get; set; }

		/// <summary>
		/// Gets or sets the base runner running result type.
		/// </summary>
		public BaseRunningType Result { get; set; }

		/// <summary>
		/// Gets the player.
		/// </summary>
		public GamePlayer Player => PlayerShift.GamePlayer;

		#region Fielders and Position pass-through properties

		public IReadOnlyGamePlayer Runner => Player;

		#endregion

		#endregion


		#region IBaseRunning

		public IPitchEvent PitchEvent { get; }

		/// <summary>
		/// Obsolete with error set to true, so any use fails to compile.
		/// </summary>
		[Obsolete("Use PitchEvent.AtBat property instead.", true)]
		public AtBat AtBat => PitchEvent.AtBat;

		[Obsolete("Use PitchEvent property instead.", true)]
		public Pitch Pitch { get; }

		public Double LeadDistanceFeetPrimary { get; set; }

		public Double LeadDistanceFeetSecondary { get; set; }

		public Double MaxSpeedMph { get; set; }

		#endregion


		#region (misc) Methods

		public Boolean IsSuccess => Result.IsAdvance();

		public Boolean IsOut => Result.IsOut();
			

		/// <summary>
		/// Base 0 is home: a successful advance ending there is a run, and a run starting there is
		/// the batter's.
		/// </summary>
		public Boolean IsScore => IsSuccess && ToBase == 0;
			
		public Boolean IsBatter => FromBase == 0;

		public override String ToString() =>
			$"{Player} from {FromBase} to {ToBase} - {Result}";

		#endregion
	}
}
