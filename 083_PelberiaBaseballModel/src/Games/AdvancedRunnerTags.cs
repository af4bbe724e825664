/*
 * Holds per-runner baserunning flags (running on the pitch, slide type, delayed steal) for one
 * pitch event, keyed by game player. AdvancedRunnerTagsCollection owns one mutable
 * AdvancedRunnerTags per player: it creates entries with GetOrCreate, or rebuilds them all with
 * Set. Set resolves each source key to a player through the pitch event's offense lineup before
 * the pitch. Values are then copied in through the setter interface via CopyFrom.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Pelberia.Baseball.Model.Games
{
	public sealed class AdvancedRunnerTags : IAdvancedRunnerTags, IAdvancedRunnerTagsSetter
	{
		public static readonly IAdvancedRunnerTags Empty = new AdvancedRunnerTags();

		internal AdvancedRunnerTags()
		{
		}

		public bool RunnerGoing { get; set; }

		public Slide Slide { get; set; }

		public bool DelayedSteal { get; set; }

		/// <summary>
		/// These explicit setters are what CopyFrom writes through, since it takes the tags as
		/// IAdvancedRunnerTagsSetter.
		/// </summary>
		void IAdvancedRunnerTagsSetter.SetRunnerGoing(bool value)
		{
			RunnerGoing = value;
		}

		void IAdvancedRunnerTagsSetter.SetSlide(Slide value)
		{
			Slide = value;
		}

		void IAdvancedRunnerTagsSetter.SetDelayedSteal(bool value)
		{
			DelayedSteal = value;
		}
	}

	public sealed class AdvancedRunnerTagsCollection : IEnumerable<KeyValuePair<GamePlayer, AdvancedRunnerTags>>
	{
		[NotNull]
		private readonly IPitchEvent _pitchEvent;

		[NotNull]
		private readonly Dictionary<GamePlayer, AdvancedRunnerTags> _tags = new Dictionary<GamePlayer, AdvancedRunnerTags>();

		internal AdvancedRunnerTagsCollection([NotNull] IPitchEvent pitchEvent)
		{
			_pitchEvent = pitchEvent;
		}

		[NotNull]
		public IPitchEvent PitchEvent => this._pitchEvent;

		[CanBeNull]
		public IAdvancedRunnerTags this[GamePlayer player]
		{
			get
			{
				// A null player and a player with no entry both give null; the indexer never
				// creates an entry.
				if (player == null)
				{
					return null;
				}

				this._tags.TryGetValue(player, out var tags);
				return tags;
			}
		}

		[NotNull, ItemNotNull]
		public IEnumerator<KeyValuePair<GamePlayer, AdvancedRunnerTags>> GetEnumerator()
		{
			return this._tags.GetEnumerator();
		}

		[NotNull, ItemNotNull]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._tags.GetEnumerator();
		}

		[NotNull]
		public AdvancedRunnerTags GetOrCreate([NotNull] GamePlayer player)
		{
			ModelContract.RequiresArgumentNotNull(player != null, nameof(player));

			// An existing entry is returned as is, so repeated calls for one player share a single
			// tags object.
			if (!this._tags.TryGetValue(player, out var tags))
			{
				tags = new AdvancedRunnerTags();
				this._tags.Add(player, tags);
			}

			return tags;
		}

		public void Set([CanBeNull, ItemNotNull] IReadOnlyDictionary<IGamePlayerShiftInfo, IAdvancedRunnerTags> tags)
		{
			// Set replaces the whole contents, so a null argument leaves the collection empty.
			this._tags.Clear();

			if (tags == null)
			{
				return;
			}

			foreach (var pair in tags)
			{
				// The runner is found by batting order in the lineup before the pitch; if that
				// slot has no shift, the player is fetched or added on the offense team from the
				// key's player, number and roster position.
				IGamePlayerShift shift = this._pitchEvent.OffenseLineupBefore[pair.Key.BatOrder];
				GamePlayer player = shift != null
					? shift.GamePlayer
					: this._pitchEvent.OffenseLineupBefore.GameTeam.GetOrAddGamePlayer(EntityId.Empty, pair.Key.Player, pair.Key.Number, pair.Key.RosterPosition);
				// Keys that resolve to no player are skipped without affecting the others.
				if (player == null)
				{
					continue;
				}

				if (!this._tags.TryGetValue(player, out var playerTags))
				{
					playerTags = new AdvancedRunnerTags();
					this._tags.Add(player, playerTags);
				}

				// Values are copied into the collection's own object, so later changes to the
				// source dictionary's tags do not reach it.
				playerTags.CopyFrom(pair.Value);
			}
		}
	}

	public static class AdvancedTagsExtensions
	{
		internal static void CopyFrom([NotNull] this IAdvancedRunnerTagsSetter tags, [CanBeNull] IAdvancedRunnerTags source)
		{
			if (source == null)
			{
				tags.SetRunnerGoing(false);
				tags.SetSlide(Slide.None);
				tags.SetDelayedSteal(false);
				return;
			}

			tags.SetRunnerGoing(source.RunnerGoing);
			tags.SetSlide(source.Slide);
			tags.SetDelayedSteal(source.DelayedSteal);
		}
	}
}
