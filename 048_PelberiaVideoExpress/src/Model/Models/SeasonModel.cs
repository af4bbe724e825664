/*
 * Models a season with an ID, a default flag, its leagues and a display name. The name is derived
 * from the ID and a sport number fixed at construction. Changing SeasonID announces both SeasonID
 * and Name, since Name has no backing field.
 */
using System.Collections.ObjectModel;
using System.Globalization;

namespace Pelberia.VideoExpress.Model.Models
{
    public class SeasonModel : BaseModel
    {
        private readonly int _Sport;
        private uint _SeasonID;
        private bool _IsDefault;
        private ObservableCollection<LeagueModel> _Leagues;

        /// <summary>
        /// The sport number can only be given here; being readonly, it cannot change later, so
        /// Name's format is fixed for the object's lifetime.
        /// </summary>
        public SeasonModel(int sport)
        {
            _Sport = sport;
        }

        public uint SeasonID
        {
            get => this._SeasonID;
            set
            {
                if (_SeasonID == value)
                    return;
                _SeasonID = value;
                OnPropertyChanged(nameof(SeasonID));
                // Name is computed from SeasonID, so listeners must be told it changed too, or a
                // bound name would show the old season.
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsDefault
        {
            get => this._IsDefault;
            set
            {
                if (_IsDefault == value)
                    return;
                _IsDefault = value;
                OnPropertyChanged(nameof(IsDefault));
            }
        }

        public string Name
        {
            // For sport 1 the name spans two numbers: SeasonID 12 gives "12-13". For any other
            // sport it is "12". At uint.MaxValue the +1 wraps to 0 in the default unchecked
            // context.
            get => this._Sport == 1 ? string.Format("{0}-{1}", this.SeasonID, this.SeasonID + 1u) : this.SeasonID.ToString(CultureInfo.InvariantCulture);
        }

        public ObservableCollection<LeagueModel> Leagues
        {
            get => this._Leagues;
            set
            {
                // The comparison is by reference: assigning a different collection with the same
                // items still notifies. Changes inside the current collection are reported by
                // ObservableCollection itself, not by this setter.
                if (this._Leagues == value)
                    return;
                this._Leagues = value;
                this.OnPropertyChanged(nameof(Leagues));
            }
        }
    }
}
