/*
 * Wraps a bookmark model as a timeline bookmark whose stored time is relative to its parent
 * interval. It converts to and from the absolute timeline position by adding or subtracting the
 * interval's position.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.ViewModels;
using LanvaLix.Editor;
using Pelberia.Editor.ViewModel.Panels;
using static Pelberia.Editor.ViewModel.Panels.TeamSourceEditTimelineBridgeBase;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline
{
    public class TimelineBookmarkViewModel : BookmarkViewModel
    {
        public override string Id => Model.Id;

        public Bookmark Model { get; }

        public StreamMediaIntervallineViewModel ParentInterval { get; }
        public override string AssetId => ParentInterval.Item.AssetID;

        public override double PositionInInterval
        {
            get => Model.Time;
            set
            {
                // The cast to ulong drops any fractional part, so 12.7 is stored as 12.
                Model.Time = (ulong)value;
                this.RaisePropertyChanged(nameof(PositionInInterval));
            }
        }

        public override double Position
        {
            get => ParentInterval.Position + PositionInInterval;
            set
            {
                // Setting the absolute position stores only the offset: with the interval at 100
                // and a new position of 130, the model time becomes 30.
                PositionInInterval = value - ParentInterval.Position;
                this.RaisePropertyChanged(nameof(Position));
            }
        }

        public TimelineBookmarkViewModel(Bookmark model, StreamMediaIntervallineViewModel parentInterval)
            : base(parentInterval.Position + model.Time)
        {
            Model = model;
            ParentInterval = parentInterval;
        }
    }
}
