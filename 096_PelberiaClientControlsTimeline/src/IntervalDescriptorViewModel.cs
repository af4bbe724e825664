/*
 * Reactive label for an interval. Position is stored raw but returned already multiplied by Scale,
 * so reading it gives back the set value only when Scale is 1. Changing Scale raises no
 * notification.
 */
using ReactiveUI;
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public class IntervalDescriptorViewModel : ReactiveObject
    {
        private double _position;
        public double Position
        {
            get { return _position * Scale; }
            set { this.RaiseAndSetIfChanged(ref _position, value); }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description, value); }
        }

        public double Scale { get; internal set; } = 1;
    }
}
