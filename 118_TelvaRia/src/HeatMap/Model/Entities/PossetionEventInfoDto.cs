/*
 * Carries one possession event's identifiers and text fields as properties that notify on change,
 * most of them paired with a field of the same name ending in Tr. Every setter compares with the
 * stored value and assigns only if they differ. It then raises PropertyChanged through
 * RaisePropertyChanged with its own name, so a caller that re-assigns identical values triggers no
 * events. The members of a pair are independent, and setting one never touches or announces the
 * other.
 */
using System.ComponentModel;

namespace HeatMap.Model.Entities
{
    public class PossetionEventInfoDto : INotifyPropertyChanged
    {

        /// <summary>
        /// Unset numeric fields read 0 and unset strings read null, and nothing is raised for those
        /// defaults.
        /// </summary>
        private uint _iPossessionEventID;
        private uint _iPossessionEventIDTr;
        private string _Flags;
        private string _FlagsTr;
        private string _PlayString;
        private string _PlayStringTr;
        private string _Defender;
        private string _DefenderTr;
        private string _strDefenseString;
        private string _strDefenseStringTr;
        private string _ShotType;
        private string _ShotTypeTr;
        private uint _iDefensePlayerID;
        /// <summary>
        /// Unlike its uint partner this field is a signed int, so it can hold negative values, and
        /// copying between the two needs an explicit cast. For example, -1 cast to uint wraps to
        /// 4294967295.
        /// </summary>
        private int _iDefensePlayerIDTr;

        public uint iPossessionEventID
        {
            get { return _iPossessionEventID; }
            set { if (_iPossessionEventID != value) { _iPossessionEventID = value; RaisePropertyChanged("iPossessionEventID"); } }
        }

        public uint iPossessionEventIDTr
        {
            get { return _iPossessionEventIDTr; }
            set { if (_iPossessionEventIDTr != value) { _iPossessionEventIDTr = value; RaisePropertyChanged("iPossessionEventIDTr"); } }
        }

        public string Flags
        {
            get { return _Flags; }
            // Comparison is by string content: re-assigning an equal string raises nothing, but
            // going from null to an empty string, or back, raises Flags.
            set { if (_Flags != value) { _Flags = value; RaisePropertyChanged("Flags"); } }
        }

        public string FlagsTr
        {
            get { return _FlagsTr; }
            set { if (_FlagsTr != value) { _FlagsTr = value; RaisePropertyChanged("FlagsTr"); } }
        }

        public string PlayString
        {
            get { return _PlayString; }
            set { if (_PlayString != value) { _PlayString = value; RaisePropertyChanged("PlayString"); } }
        }

        public string PlayStringTr
        {
            get { return _PlayStringTr; }
            set { if (_PlayStringTr != value) { _PlayStringTr = value; RaisePropertyChanged("PlayStringTr"); } }
        }

        public string Defender
        {
            get { return _Defender; }
            set { if (_Defender != value) { _Defender = value; RaisePropertyChanged("Defender"); } }
        }

        public string DefenderTr
        {
            get { return _DefenderTr; }
            set { if (_DefenderTr != value) { _DefenderTr = value; RaisePropertyChanged("DefenderTr"); } }
        }

        public string strDefenseString
        {
            get { return _strDefenseString; }
            set { if (_strDefenseString != value) { _strDefenseString = value; RaisePropertyChanged("strDefenseString"); } }
        }

        public string strDefenseStringTr
        {
            get { return _strDefenseStringTr; }
            set { if (_strDefenseStringTr != value) { _strDefenseStringTr = value; RaisePropertyChanged("strDefenseStringTr"); } }
        }

        public string ShotType
        {
            get { return _ShotType; }
            set { if (_ShotType != value) { _ShotType = value; RaisePropertyChanged("ShotType"); } }
        }

        public string ShotTypeTr
        {
            get { return _ShotTypeTr; }
            set { if (_ShotTypeTr != value) { _ShotTypeTr = value; RaisePropertyChanged("ShotTypeTr"); } }
        }

        public uint iDefensePlayerID
        {
            get { return _iDefensePlayerID; }
            set { if (_iDefensePlayerID != value) { _iDefensePlayerID = value; RaisePropertyChanged("iDefensePlayerID"); } }
        }

        public int iDefensePlayerIDTr
        {
            get { return _iDefensePlayerIDTr; }
            // This is a signed int comparison, so a change from 0 to -1 raises iDefensePlayerIDTr
            // just as 0 to 1 would.
            set { if (_iDefensePlayerIDTr != value) { _iDefensePlayerIDTr = value; RaisePropertyChanged("iDefensePlayerIDTr"); } }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Each call allocates a fresh PropertyChangedEventArgs and runs handlers on the caller's
        /// thread before the setter returns. If a handler throws, the exception leaves the setter
        /// after the field is already updated. The literal passed in must be kept in step if a
        /// property is renamed.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
