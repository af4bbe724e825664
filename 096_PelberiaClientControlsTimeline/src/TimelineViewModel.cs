/*
 * Extends the base timeline model with team descriptors, score, segment and bookmark lines, and a
 * game clock line that is rebuilt from the timing duration. The constructor subscribes to
 * Timing.Duration, so each duration change runs UpdateDuration, and that subscription is disposed
 * along with the model. The navigation methods move the view only by writing
 * Scroll.HorizontalOffset, whose setter clamps values between zero and the negative scroll
 * maximum, so later times mean more negative offsets.
 */
using ReactiveUI;
using Pelberia.Client.History;
using Pelberia.Client.Skia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Controls.Timeline.ViewModels;

namespace Pelberia.Client.Controls.Timeline {
	public class TimelineViewModel : BaseTimelineViewModel {

		public TeamDescriptorViewModel Home {
			get => _home;
			set {
				this.RaiseAndSetIfChanged(ref _home, value);
			}
		}

		public TeamDescriptorViewModel Away {
			get => _away;
			set {
				this.RaiseAndSetIfChanged(ref _away, value);
			}
		}

		public bool UseAutoClock { get; set; }

		public IContentCollection<ClockViewModel> GameClockLine { get; private set; } = new ObservableCollectionExtendedEx<ClockViewModel>();

		public IReadOnlyList<ScoreViewModel> ScoreLine {
			get => _scoreLine;
			set {
				this.RaiseAndSetIfChanged(ref _scoreLine, value);
				// Raised by hand because HasScoreLine is computed from _scoreLine and has no
				// setter of its own.
				this.RaisePropertyChanged(nameof(HasScoreLine));
			}
		}

		public bool HasScoreLine => _scoreLine?.Any() == true;

		public ObservableCollectionExtendedEx<SegmentViewModel> SegmentsLine { get; } = new ObservableCollectionExtendedEx<SegmentViewModel>();

		public bool CanHaveSegments { get; set; }

		public ObservableCollectionExtendedEx<BookmarkViewModel> Bookmarks { get; } = new ObservableCollectionExtendedEx<BookmarkViewModel>();

		public bool CanHaveBookmarks { get; set; }

		private TeamDescriptorViewModel _home;
		private TeamDescriptorViewModel _away;

		private IReadOnlyList<ScoreViewModel> _scoreLine = new List<ScoreViewModel>().AsReadOnly();

		public TimelineViewModel(ISchedulerProvider schedulerProvider, IMultiLevelHistory history = null) : base(schedulerProvider, history) {
			DisplayHeaderSelectionOnly = true;

			Timing
				.WhenAnyValue(_ => _.Duration)
				.Subscribe(UpdateDuration)
				.DisposeWith(Disposables);
		}
		
		public void RebuildIncidentsIndex() {
			Rows.ForEach(r => r.RebuildIncidentsIndex());
		}

		public void SkipBackward() {
			Scroll.HorizontalOffset = 0;
		}

		/// <summary>
		/// Adding moves toward zero, which is earlier in time: a width of 800 with percentage 10
		/// shifts by 80 pixels.
		/// </summary>
		public void StepBackward(ushort percentage) {
			Scroll.HorizontalOffset += Scroll.Size.Width / percentage;
		}

		public void SkipToTarget() {
			// Centres the target, so position 1000 with width 800 gives -600; Math.Min keeps the
			// value from going positive.
			Scroll.HorizontalOffset = Math.Min(0, -Timing.ScaledPosition + Scroll.Size.Width / 2);
		}

		public void StepForward(ushort percentage) {
			Scroll.HorizontalOffset -= Scroll.Size.Width / percentage;
		}

		public void SkipForward() {
			// Does nothing when there are no incidents.
			if (!Incidents.Any()) {
				return;
			}
			Scroll.HorizontalOffset = -Incidents.Max(ev => ev.ScaledPosition) + Scroll.Size.Width / 2;
		}

		private void UpdateDuration(double duration) {
			if (UseAutoClock) {
				// One entry per 6,000 ms, so 20,000 ms gives 3 entries at offsets 0, 6,000 and
				// 12,000.
				var clockLimit = Convert.ToInt32(duration / 6_000);
				var currentCount = GameClockLine.Count;
				if (currentCount < clockLimit) {
					GameClockLine.AddRange(Enumerable.Range(currentCount, clockLimit - currentCount).Select(index => {
						var offset = index * 6_000;
						return new ClockViewModel(offset, TimeSpan.FromMilliseconds(offset).ToString(@"hh\:mm\:ss"));
					}));
				}
				else {
					GameClockLine.RemoveRange(clockLimit, currentCount - clockLimit);
				}
			}
		}
	}
}
