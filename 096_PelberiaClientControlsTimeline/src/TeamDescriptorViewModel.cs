/*
 * Reactive holder for a team's full and short names. Each setter raises change notification only
 * when the value differs.
 */
using ReactiveUI;
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public class TeamDescriptorViewModel : ReactiveObject
    {
        private string _name;
        private string _shortName;

        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public string ShortName
        {
            get { return _shortName; }
            set { this.RaiseAndSetIfChanged(ref _shortName, value); }
        }
    }
}
