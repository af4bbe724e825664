/*
 * Maps a team's ID and name to the iTeamID and strTeamName columns, each setter calling
 * OnPropertyChanged only when the value changes.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class TeamModel : BaseModel
    {
        private uint _TeamID;
        private string _TeamName;

        /// <summary>
        /// Unsigned here, whereas GameModel's TeamIDA and TeamIDB are int, so moving values between
        /// them needs a cast.
        /// </summary>
        [DataColumnName("iTeamID")]
        public uint TeamID
        {
            get
            {
                return this._TeamID;
            }
            set
            {
                if (this._TeamID == value)
                    return;
                this._TeamID = value;
                this.OnPropertyChanged(nameof(TeamID));
            }
        }

        [DataColumnName("strTeamName")]
        public string TeamName
        {
            get
            {
                return this._TeamName;
            }
            set
            {
                if (!(this._TeamName != value))
                    return;
                this._TeamName = value;
                this.OnPropertyChanged(nameof(TeamName));
            }
        }
    }
}
