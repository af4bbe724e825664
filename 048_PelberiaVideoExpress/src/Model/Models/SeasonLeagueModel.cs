/*
 * Pairs a season with a league as read from columns, with the league name, a default flag, a
 * selection flag and a sport type. Each property maps to its column through DataColumnName and
 * raises OnPropertyChanged only when the new value differs from the stored one. It mirrors
 * LeagueModel with column names and IsSelected added.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class SeasonLeagueModel : BaseModel
    {
        private uint _SeasonID;
        private uint _LeagueID;
        private string _LeagueName;
        private bool _IsDefault;
        private bool _IsSelected;
        private int _SportTypeID;

        [DataColumnName("iSeasonID")]
        public uint SeasonID
        {
            get => _SeasonID;
            set
            {
                if (_SeasonID == value) return;
                _SeasonID = value;
                OnPropertyChanged(nameof(SeasonID));
            }
        }

        [DataColumnName("iLeagueID")]
        public uint LeagueID
        {
            get => _LeagueID;
            set
            {
                if (_LeagueID == value)
                    return;
                _LeagueID = value;
                OnPropertyChanged(nameof(LeagueID));
            }
        }

        /// <summary>
        /// The column is strLeague, not strLeagueName, so the property name and column name differ.
        /// </summary>
        [DataColumnName("strLeague")]
        public string LeagueName
        {
            get => _LeagueName;
            set
            {
                if (_LeagueName == value) return;
                _LeagueName = value;
                OnPropertyChanged(nameof(LeagueName));
            }
        }

        [DataColumnName("bDefault")]
        public bool IsDefault
        {
            get => _IsDefault;
            set
            {
                if (_IsDefault == value) return;
                _IsDefault = value;
                OnPropertyChanged(nameof(IsDefault));
            }
        }

        /// <summary>
        /// Read from bSelected but also settable. Selecting one instance does not clear the flag on
        /// any other, so exclusive selection must be handled by callers.
        /// </summary>
        [DataColumnName("bSelected")]
        public bool IsSelected
        {
            get => this._IsSelected;
            set
            {
                if (this._IsSelected == value)
                    return;
                this._IsSelected = value;
                this.OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Signed int, while the season and league IDs are uint.
        /// </summary>
        [DataColumnName("iSportTypeID")]
        public int SportTypeID
        {
            get => _SportTypeID;
            set
            {
                if (_SportTypeID == value)
                    return;
                _SportTypeID = value;
                OnPropertyChanged(nameof(SportTypeID));
            }
        }
    }
}
