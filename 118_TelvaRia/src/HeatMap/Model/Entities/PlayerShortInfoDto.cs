/*
 * Holds one player's identifiers, name, team, status, link and league values as properties that
 * announce their changes. Each setter compares the new value with the stored one. Only when they
 * differ does it assign the value and raise PropertyChanged with the property's name, so assigning
 * the same value again is silent. All notifications go through RaisePropertyChanged, which does
 * nothing while no handler is attached.
 */
using System.ComponentModel;

namespace HeatMap.Model.Entities
{
    public class PlayerShortInfoDto : INotifyPropertyChanged
    {
        /// <summary>
        /// Numeric fields start at 0 and string fields at null until a setter runs, and these
        /// defaults are never announced.
        /// </summary>
        private uint _iPlayerID;
        private uint _iIDSPlayerID;
        private uint _iPlayerNumber;
        private string _strPlayerFName;
        private string _strPlayerLName;
        private uint _iTeamID;
        private string _strTeamName;
        private string _strStatus;
        private string _strPlayerURL1;
        private uint _iNewPlayerID;
        private uint _iLeagueID;

        public uint iPlayerID
        {
            get { return _iPlayerID; }
            set { if (_iPlayerID != value) { _iPlayerID = value; RaisePropertyChanged("iPlayerID"); } }
        }

        public uint iIDSPlayerID
        {
            get { return _iIDSPlayerID; }
            set { if (_iIDSPlayerID != value) { _iIDSPlayerID = value; RaisePropertyChanged("iIDSPlayerID"); } }
        }

        public uint iPlayerNumber
        {
            get { return _iPlayerNumber; }
            set { if (_iPlayerNumber != value) { _iPlayerNumber = value; RaisePropertyChanged("iPlayerNumber"); } }
        }

        public string strPlayerFName
        {
            get { return _strPlayerFName; }
            // String != compares contents, so assigning an equal but separate string instance
            // raises nothing, while changing null to an empty string does raise.
            set { if (_strPlayerFName != value) { _strPlayerFName = value; RaisePropertyChanged("strPlayerFName"); } }
        }

        public string strPlayerLName
        {
            get { return _strPlayerLName; }
            set { if (_strPlayerLName != value) { _strPlayerLName = value; RaisePropertyChanged("strPlayerLName"); } }
        }

        public uint iTeamID
        {
            get { return _iTeamID; }
            set { if (_iTeamID != value) { _iTeamID = value; RaisePropertyChanged("iTeamID"); } }
        }

        public string strTeamName
        {
            get { return _strTeamName; }
            set { if (_strTeamName != value) { _strTeamName = value; RaisePropertyChanged("strTeamName"); } }
        }

        public string strStatus
        {
            get { return _strStatus; }
            set { if (_strStatus != value) { _strStatus = value; RaisePropertyChanged("strStatus"); } }
        }

        public string strPlayerURL1
        {
            get { return _strPlayerURL1; }
            set { if (_strPlayerURL1 != value) { _strPlayerURL1 = value; RaisePropertyChanged("strPlayerURL1"); } }
        }

        public uint iNewPlayerID
        {
            get { return _iNewPlayerID; }
            set { if (_iNewPlayerID != value) { _iNewPlayerID = value; RaisePropertyChanged("iNewPlayerID"); } }
        }

        public uint iLeagueID
        {
            get { return _iLeagueID; }
            set { if (_iLeagueID != value) { _iLeagueID = value; RaisePropertyChanged("iLeagueID"); } }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// The name argument must match the property's spelling, since listeners receive only this
        /// text. It is protected so a derived class can announce its own properties the same way.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            // With no subscribers the ?. skips the call, and otherwise handlers run synchronously
            // before the setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
