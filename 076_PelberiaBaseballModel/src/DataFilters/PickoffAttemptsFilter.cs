/*
 * Filters multi-game at-bat events by pick-off attempts, outs and errors, with one facet group for
 * pick-offs credited to the pitcher and one for the catcher. The composite holding both groups is
 * handed out as its own predicate. Each group tests an event through IsFiltered, where true means
 * the event is excluded for that value. The outer class builds summaries and a sidebar tooltip
 * from both groups' selections. It copies selections to and from DataFilterSelectionState under
 * separate pitcher and catcher properties.
 */
using System.Text;

using ReactiveUI;

using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PickoffAttemptsFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter {
	internal PickoffAttemptsFilter(DataFilter dataFilter) {
		ArgumentNullException.ThrowIfNull(dataFilter);
		PickoffAttemptsPitcher = new PickoffAttemptsPlayer(dataFilter, false);
		PickoffAttemptsCatcher = new PickoffAttemptsPlayer(dataFilter, true);
		AddGroups(PickoffAttemptsPitcher, PickoffAttemptsCatcher);
		// ShortSummary and SidebarToolTip are computed from both groups' Selected collections, so
		// a change in either group has to notify bindings of both derived properties.
		PickoffAttemptsCatcher.Selected.Changed.Subscribe(_ => {
			this.RaisePropertyChanged(nameof(ShortSummary));
			this.RaisePropertyChanged(nameof(SidebarToolTip));
		});
		PickoffAttemptsPitcher.Selected.Changed.Subscribe(_ => {
			this.RaisePropertyChanged(nameof(ShortSummary));
			this.RaisePropertyChanged(nameof(SidebarToolTip));
		});
	}

	public PickoffAttemptsPlayer PickoffAttemptsPitcher { get; }
	public PickoffAttemptsPlayer PickoffAttemptsCatcher { get; }

	public override string Summary {
		get {
			// The builder starts out holding a newline, so the text always begins on a new line:
			// newline, the heading and a colon, then " Pitcher (…)" and/or " Catcher (…)" with
			// localized words.
			StringBuilder summary = new(Environment.NewLine);
			summary.Append($"{Resources.Model.MultiGame.DataFilter.PickoffAttempts}:");

			string pitcherSummary = PickoffAttemptsPitcher.Summary;
			string catcherSummary = PickoffAttemptsCatcher.Summary;

			// A side with no selection is left out; with nothing selected on either side only the
			// newline and heading remain.
			if (!string.IsNullOrEmpty(pitcherSummary)) {
				summary.Append($" {Resources.Model.FieldPosition.Pitcher} ({pitcherSummary})");
			}
			if (!string.IsNullOrEmpty(catcherSummary)) {
				summary.Append($" {Resources.Model.FieldPosition.Catcher} ({catcherSummary})");
			}
			return summary.ToString();
		}
	}

	public override string ShortSummary {
		get {
			int pitcherItemCount = PickoffAttemptsPitcher.Selected.Count;
			int catcherItemCount = PickoffAttemptsCatcher.Selected.Count;
			int totalItemCount = pitcherItemCount + catcherItemCount;

			// Example: one pitcher value and no catcher values gives the pitcher's compact label,
			// such as P-POA-1B. One value on each side totals 2 and yields the localized Multiple
			// text, or empty when that resource is null.
			return totalItemCount switch {
				0 => string.Empty,
				1 => pitcherItemCount == 1 ? PickoffAttemptsPitcher.SingleCompactLabel : PickoffAttemptsCatcher.SingleCompactLabel,
				_ => Resources.Model.MultiGame.DataFilter.Multiple ?? ""
			};
		}
	}

	public string SidebarToolTip {
		get {
			if (IsEmpty) {
				return string.Empty;
			}

			// Each side contributes one line of comma-joined compact labels; a side with nothing
			// selected gives an empty string and is dropped, so no blank line appears.
			string[] labels = [PickoffAttemptsPitcher.CompactLabelsToolTip, PickoffAttemptsCatcher.CompactLabelsToolTip];
			return string.Join(Environment.NewLine, labels.Where(p => !string.IsNullOrEmpty(p)));
		}
	}

	public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;
	public bool IsServerFilter => false;
	public bool IsValid => true;

	/// <summary>
	/// Each child group is also put into edit mode, after the base call.
	/// </summary>
	public override void BeginEdit() {
		base.BeginEdit();
		PickoffAttemptsPitcher.BeginEdit();
		PickoffAttemptsCatcher.BeginEdit();
	}

	public void Reset() {
		PickoffAttemptsPitcher.Reset();
		PickoffAttemptsCatcher.Reset();
	}

	public void SaveSelectionState(DataFilterSelectionState selectionState) {
		ArgumentNullException.ThrowIfNull(selectionState);

		// With neither side selected the state is left untouched; likewise a side that is empty
		// does not write its property, so any earlier value there stays.
		if (IsEmpty) {
			return;
		}

		if (!PickoffAttemptsPitcher.IsEmpty) {
			// Stores the Model of every selected facet, e.g. pitcher selections of first-base
			// attempts and all outs become a two-element array.
			selectionState.PickoffAttemptsPitcher = [.. PickoffAttemptsPitcher.AllFacets.Cast<ISelectableModel<PickoffAttemptType>>().Where(facet => facet.IsSelected).Select(facet => facet.Model)];
		}
		if (!PickoffAttemptsCatcher.IsEmpty) {
			selectionState.PickoffAttemptsCatcher = [.. PickoffAttemptsCatcher.AllFacets.Cast<ISelectableModel<PickoffAttemptType>>().Where(facet => facet.IsSelected).Select(facet => facet.Model)];
		}
	}

	public void LoadFrom(IDataFilterSelectionSource source) {
		ArgumentNullException.ThrowIfNull(source);

		// Values are only switched on: selections already present are not cleared, and a null list
		// leaves that side as it is.
		if (source.State.PickoffAttemptsPitcher is not null) {
			foreach (PickoffAttemptType value in source.State.PickoffAttemptsPitcher) {
				PickoffAttemptsPitcher[value] = true;
			}
		}
		if (source.State.PickoffAttemptsCatcher is not null) {
			foreach (PickoffAttemptType value in source.State.PickoffAttemptsCatcher) {
				PickoffAttemptsCatcher[value] = true;
			}
		}
	}

	/// <summary>
	/// Facet group for one side: _isCatcher decides which pick-off events match, by the event's
	/// IsCatcher flag, and whether compact labels start with C- or P-.
	/// </summary>
	public sealed class PickoffAttemptsPlayer : DataFilterValueFacetGroup<PickoffAttemptType> {
		private readonly bool _isCatcher;
		private readonly DataFilter _dataFilter;

		internal PickoffAttemptsPlayer(DataFilter dataFilter, bool isCatcher) {
			_dataFilter = dataFilter;
			_isCatcher = isCatcher;
			// The value selector maps every event to None, while IsFiltered tests an event against
			// a given value. Facets are built from an empty sequence because BuildDistinctValues
			// ignores its input and lists the fixed enum values.
			Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, PickoffAttemptType>(IsFiltered), x => PickoffAttemptType.None);
			CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
		}

		public override string Summary => ShortSummary;

		/// <summary>
		/// Localized names in selection order, comma separated; a value outside the listed cases
		/// throws in EnumToString.
		/// </summary>
		public override string ShortSummary => string.Join(", ", Selected.Select(EnumToString));

		internal string SingleCompactLabel {
			get {
				// Empty for zero or several selections, which is why the outer ShortSummary only
				// uses this when the combined count is 1.
				if (Selected.Count != 1) {
					return string.Empty;
				}

				return ToCompactLabel(Selected.First());
			}
		}

		/// <summary>
		/// Sorted by underlying enum value, not selection order; empty labels, which only None
		/// produces, are dropped.
		/// </summary>
		internal string CompactLabelsToolTip => string.Join(", ", Selected
			.OrderBy(v => (int)v)
			.Select(ToCompactLabel)
			.Where(s => s.Length > 0));

		public string EnumToString(PickoffAttemptType value) {
			return value switch {
				PickoffAttemptType.None => string.Empty,
				PickoffAttemptType.PickoffAttemptsAll => Resources.Model.MultiGame.DataFilter.POA_All,
				PickoffAttemptType.PickoffAttemptsFirstBase => Resources.Model.MultiGame.DataFilter.POA_1st,
				PickoffAttemptType.PickoffAttemptsSecondBase => Resources.Model.MultiGame.DataFilter.POA_2nd,
				PickoffAttemptType.PickoffAttemptsThirdBase => Resources.Model.MultiGame.DataFilter.POA_3rd,
				PickoffAttemptType.PickoffOutAll => Resources.Model.MultiGame.DataFilter.PO_All,
				PickoffAttemptType.PickoffOutFirstBase => Resources.Model.MultiGame.DataFilter.PO_1st,
				PickoffAttemptType.PickoffOutSecondBase => Resources.Model.MultiGame.DataFilter.PO_2nd,
				PickoffAttemptType.PickoffOutThirdBase => Resources.Model.MultiGame.DataFilter.PO_3rd,
				PickoffAttemptType.PickoffErrorAll => Resources.Model.MultiGame.DataFilter.POE_All,
				PickoffAttemptType.PickoffErrorFirstBase => Resources.Model.MultiGame.DataFilter.POE_1st,
				PickoffAttemptType.PickoffErrorSecondBase => Resources.Model.MultiGame.DataFilter.POE_2nd,
				PickoffAttemptType.PickoffErrorThirdBase => Resources.Model.MultiGame.DataFilter.POE_3rd,
				_ => throw new ArgumentOutOfRangeException(nameof(value), value, null),
			};
		}

		/// <summary>
		/// None gives empty text; every other value gets C- or P- by side, then POA, PO or POE,
		/// then All or the base, e.g. a catcher pick-off out at second is C-PO-2B.
		/// </summary>
		private string ToCompactLabel(PickoffAttemptType value) {
			if (value == PickoffAttemptType.None) {
				return string.Empty;
			}

			if (_isCatcher) {
				return value switch {
					PickoffAttemptType.PickoffAttemptsAll => "C-POA-All",
					PickoffAttemptType.PickoffAttemptsFirstBase => "C-POA-1B",
					PickoffAttemptType.PickoffAttemptsSecondBase => "C-POA-2B",
					PickoffAttemptType.PickoffAttemptsThirdBase => "C-POA-3B",
					PickoffAttemptType.PickoffOutAll => "C-PO-All",
					PickoffAttemptType.PickoffOutFirstBase => "C-PO-1B",
					PickoffAttemptType.PickoffOutSecondBase => "C-PO-2B",
					PickoffAttemptType.PickoffOutThirdBase => "C-PO-3B",
					PickoffAttemptType.PickoffErrorAll => "C-POE-All",
					PickoffAttemptType.PickoffErrorFirstBase => "C-POE-1B",
					PickoffAttemptType.PickoffErrorSecondBase => "C-POE-2B",
					PickoffAttemptType.PickoffErrorThirdBase => "C-POE-3B",
					_ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
				};
			} else {
				return value switch {
					PickoffAttemptType.PickoffAttemptsAll => "P-POA-All",
					PickoffAttemptType.PickoffAttemptsFirstBase => "P-POA-1B",
					PickoffAttemptType.PickoffAttemptsSecondBase => "P-POA-2B",
					PickoffAttemptType.PickoffAttemptsThirdBase => "P-POA-3B",
					PickoffAttemptType.PickoffOutAll => "P-PO-All",
					PickoffAttemptType.PickoffOutFirstBase => "P-PO-1B",
					PickoffAttemptType.PickoffOutSecondBase => "P-PO-2B",
					PickoffAttemptType.PickoffOutThirdBase => "P-PO-3B",
					PickoffAttemptType.PickoffErrorAll => "P-POE-All",
					PickoffAttemptType.PickoffErrorFirstBase => "P-POE-1B",
					PickoffAttemptType.PickoffErrorSecondBase => "P-POE-2B",
					PickoffAttemptType.PickoffErrorThirdBase => "P-POE-3B",
					_ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
				};
			}
		}

		/// <summary>
		/// Returns the enum values in the order Enum.GetValues gives, skipping None only while it
		/// leads the list; the items argument is unused, so the facet set is fixed.
		/// </summary>
		protected override IEnumerable<PickoffAttemptType> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) {
			List<PickoffAttemptType> values = [.. Enum.GetValues(typeof(PickoffAttemptType))
				.Cast<PickoffAttemptType>()
				.SkipWhile(o => o == PickoffAttemptType.None)];
			return values;
		}

		private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, PickoffAttemptType value) {
			// In a mode that filters out batting-practice sessions, any event from such a session
			// is excluded whatever value is selected.
			if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingPractice)) {
				return true;
			}

			// Events that are not pick-offs, or that do not expose IReadOnlyPickOffEvent, are
			// excluded; the "is not true" test treats any result other than true as not a
			// pick-off.
			return atBatEvent.AtBatEventType.IsPickOffEvent() is not true ||
				atBatEvent is not IReadOnlyPickOffEvent pickOffEvent ||
				IsPickOffEventFiltered(pickOffEvent, _isCatcher, value);
		}

		internal static bool IsPickOffEventFiltered(IReadOnlyPickOffEvent? pickOffEvent, bool isCatcher, PickoffAttemptType pickoffAttemptType) {
			if (pickOffEvent is null) {
				return true;
			}
			// An event credited to the other side is excluded, so the pitcher group never matches
			// catcher pick-offs and vice versa.
			if (isCatcher != pickOffEvent.IsCatcher) {
				return true;
			}

			// The All variants check only the pick-off type; per-base variants also require
			// BaseIndex 1, 2 or 3. Example: PickoffOutSecondBase keeps a PickOff at BaseIndex 2
			// (false) and excludes one at BaseIndex 1 (true).
			return pickoffAttemptType switch {
				PickoffAttemptType.None => true,
				PickoffAttemptType.PickoffAttemptsAll => pickOffEvent.PickOffType != PickOffEventType.PickOffAttempt,
				PickoffAttemptType.PickoffAttemptsFirstBase => pickOffEvent.PickOffType != PickOffEventType.PickOffAttempt || pickOffEvent.BaseIndex != 1,
				PickoffAttemptType.PickoffAttemptsSecondBase => pickOffEvent.PickOffType != PickOffEventType.PickOffAttempt || pickOffEvent.BaseIndex != 2,
				PickoffAttemptType.PickoffAttemptsThirdBase => pickOffEvent.PickOffType != PickOffEventType.PickOffAttempt || pickOffEvent.BaseIndex != 3,

				PickoffAttemptType.PickoffOutAll => pickOffEvent.PickOffType != PickOffEventType.PickOff,
				PickoffAttemptType.PickoffOutFirstBase => pickOffEvent.PickOffType != PickOffEventType.PickOff || pickOffEvent.BaseIndex != 1,
				PickoffAttemptType.PickoffOutSecondBase => pickOffEvent.PickOffType != PickOffEventType.PickOff || pickOffEvent.BaseIndex != 2,
				PickoffAttemptType.PickoffOutThirdBase => pickOffEvent.PickOffType != PickOffEventType.PickOff || pickOffEvent.BaseIndex != 3,

				PickoffAttemptType.PickoffErrorAll => pickOffEvent.PickOffType != PickOffEventType.PickOffError,
				PickoffAttemptType.PickoffErrorFirstBase => pickOffEvent.PickOffType != PickOffEventType.PickOffError || pickOffEvent.BaseIndex != 1,
				PickoffAttemptType.PickoffErrorSecondBase => pickOffEvent.PickOffType != PickOffEventType.PickOffError || pickOffEvent.BaseIndex != 2,
				PickoffAttemptType.PickoffErrorThirdBase => pickOffEvent.PickOffType != PickOffEventType.PickOffError || pickOffEvent.BaseIndex != 3,

				_ => throw new ArgumentOutOfRangeException(nameof(pickoffAttemptType), pickoffAttemptType, null)
			};
		}

		protected override void LoadSelection(IDataFilterSelectionSource source) {
			ArgumentNullException.ThrowIfNull(source);
			// Reads the single PickoffAttempts list, not the side-specific lists that the outer
			// LoadFrom uses.
			SelectFrom(source.State.PickoffAttempts);
		}

		protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState) {
			// Writes this group's selected values into the PickoffAttempts property, the same
			// property for both sides.
			selectionState.PickoffAttempts = [.. Selected];
		}
	}
}
