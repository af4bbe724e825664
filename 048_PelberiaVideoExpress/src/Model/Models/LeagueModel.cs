/*
 * Holds a league within a season: season and league IDs, the league name, a default flag and a
 * sport type, each raising OnPropertyChanged only on a real change. SeasonLeagueModel has the same
 * fields plus a selection flag, but these properties carry no DataColumnName attributes, so a
 * mapping that relies on that attribute finds nothing on them. LoginResult is a separate plain
 * holder that pairs a success flag with an Exception through public fields and raises no notices.
 */
using System;
using Pelberia.VideoExpress.Model.Extensions;

namespace Pelberia.VideoExpress.Model.Models
{
    public class LeagueModel : BaseModel
    {
        private uint _SeasonID;
        private uint _LeagueID;
        private string _LeagueName;
        private bool _IsDefault;
        private int _SportTypeID;

        /// <summary>
        /// The season and league IDs are unsigned, while SportTypeID is a signed int.
        /// </summary>
        public uint SeasonID
        {
            get
            {
                return this._SeasonID;
            }
            set
            {
                if (this._SeasonID == value)
                    return;
                this._SeasonID = value;
                this.OnPropertyChanged(nameof(SeasonID));
            }
        }

        public uint LeagueID
        {
            get
            {
                return this._LeagueID;
            }
            set
            {
                if (this._LeagueID == value)
                    return;
                this._LeagueID = value;
                this.OnPropertyChanged(nameof(LeagueID));
            }
        }

        /// <summary>
        /// The string comparison is ordinal; an equal name, including null to null, raises nothing.
        /// </summary>
        public string LeagueName
        {
            get
            {
                return this._LeagueName;
            }
            set
            {
                if (!(this._LeagueName != value))
                    return;
                this._LeagueName = value;
                this.OnPropertyChanged(nameof(LeagueName));
            }
        }

        /// <summary>
        /// Each instance holds its own flag. Nothing here ensures that only one league is marked
        /// default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return this._IsDefault;
            }
            set
            {
                if (this._IsDefault == value)
                    return;
                this._IsDefault = value;
                this.OnPropertyChanged(nameof(IsDefault));
            }
        }

        public int SportTypeID
        {
            get
            {
                return this._SportTypeID;
            }
            set
            {
                if (this._SportTypeID == value)
                    return;
                this._SportTypeID = value;
                this.OnPropertyChanged(nameof(SportTypeID));
            }
        }
    }

    /// <summary>
    /// Public fields with no change notice. No code here ties Success being false to Error being
    /// set, so callers must check both.
    /// </summary>
    public class LoginResult
    {
        public bool Success;
        public Exception Error;
    }
}
