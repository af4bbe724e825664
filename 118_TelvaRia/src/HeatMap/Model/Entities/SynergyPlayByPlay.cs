/*
 * Represents one play-by-play row for a game as properties that notify on change: identifiers,
 * clocks, scores, court position, per-event indicator fields, and bookkeeping such as last update
 * and source table. Every setter compares with the stored field and, only on a difference, assigns
 * and calls RaisePropertyChanged with the property name. No property depends on another, so
 * changing a score or an indicator raises only that property's event and recomputes nothing.
 * RaisePropertyChanged is the single path for every notification this class sends.
 */
using System;
using System.ComponentModel;

namespace HeatMap.Model.Entities
{
    public class SynergyPlayByPlay : INotifyPropertyChanged
    {

        /// <summary>
        /// Numeric fields default to 0, the DateTime to DateTime.MinValue and the strings to null,
        /// and none of these defaults is announced.
        /// </summary>
        private uint _iSynergyPlayByPlayID;
        private uint _iGameID;
        private uint _iLoggerID;
        private uint _iPossessionEventID;
        private uint _iPrimaryPlayerID;
        private uint _iSecondaryPlayerID;
        private string? _strGameClock;
        private uint _iGameClock;
        /// <summary>
        /// iShotClock, iPosX and iPosY are signed int while the other counters and identifiers are
        /// uint, so only these three can hold negative values.
        /// </summary>
        private int _iShotClock;
        /// <summary>
        /// Fields with a b prefix are stored as uint, so any value is kept and compared as given.
        /// For example, bHome going from 0 to 1 raises bHome, 1 to 1 raises nothing, and 2 is
        /// stored unchanged.
        /// </summary>
        private uint _bHome;
        private string? _arrString;
        private string? _strString;
        private uint _iGameQuarter;
        /// <summary>
        /// Each indicator field is independent, and nothing here limits how many of them are
        /// non-zero in one row.
        /// </summary>
        private uint _bJumpBall;
        private uint _bLayup;
        private uint _bTurnover;
        private uint _bJumper;
        private uint _bLostBall;
        private uint _bStolen;
        private uint _bAssist;
        private uint _bBlocked;
        private uint _bIllegal;
        private uint _bBadPass;
        private uint _bPlayerSwap;
        private uint _bDefensiveFoul;
        private uint _bOffensiveFoul;
        private uint _bTeamFoul;
        private uint _bDefensiveRebound;
        private uint _bOffensiveRebound;
        private uint _bPersonalFoul;
        /// <summary>
        /// Scores are stored exactly as assigned and have no link to iPoints, so updating iPoints
        /// leaves both scores as they were.
        /// </summary>
        private uint _iHomeScore;
        private uint _iAwayScore;
        private DateTime _dtLastUpdated;
        private string? _strFromTableName;
        private uint _iFromID;
        private uint _bDeleted;
        private int _iPosX;
        private int _iPosY;
        private uint _iHotzoneID;
        private uint _iHomeUnitID;
        private uint _iAwayUnitID;
        private uint _iPoints;
        private uint _iOrderNo;

        public uint iSynergyPlayByPlayID
        {
            get { return _iSynergyPlayByPlayID; }
            set { if (_iSynergyPlayByPlayID != value) { _iSynergyPlayByPlayID = value; RaisePropertyChanged("iSynergyPlayByPlayID"); } }
        }

        public uint iGameID
        {
            get { return _iGameID; }
            set { if (_iGameID != value) { _iGameID = value; RaisePropertyChanged("iGameID"); } }
        }

        public uint iLoggerID
        {
            get { return _iLoggerID; }
            set { if (_iLoggerID != value) { _iLoggerID = value; RaisePropertyChanged("iLoggerID"); } }
        }

        public uint iPossessionEventID
        {
            get { return _iPossessionEventID; }
            set { if (_iPossessionEventID != value) { _iPossessionEventID = value; RaisePropertyChanged("iPossessionEventID"); } }
        }

        public uint iPrimaryPlayerID
        {
            get { return _iPrimaryPlayerID; }
            set { if (_iPrimaryPlayerID != value) { _iPrimaryPlayerID = value; RaisePropertyChanged("iPrimaryPlayerID"); } }
        }

        public uint iSecondaryPlayerID
        {
            get { return _iSecondaryPlayerID; }
            set { if (_iSecondaryPlayerID != value) { _iSecondaryPlayerID = value; RaisePropertyChanged("iSecondaryPlayerID"); } }
        }

        public string strGameClock
        {
            get { return _strGameClock; }
            // strGameClock and iGameClock are separate fields: setting one neither updates nor
            // announces the other, so a caller keeping both must assign both.
            set { if (_strGameClock != value) { _strGameClock = value; RaisePropertyChanged("strGameClock"); } }
        }

        public uint iGameClock
        {
            get { return _iGameClock; }
            set { if (_iGameClock != value) { _iGameClock = value; RaisePropertyChanged("iGameClock"); } }
        }

        public int iShotClock
        {
            get { return _iShotClock; }
            // This is a signed comparison, so moving the value from 0 to -1 raises iShotClock.
            set { if (_iShotClock != value) { _iShotClock = value; RaisePropertyChanged("iShotClock"); } }
        }

        public uint bHome
        {
            get { return _bHome; }
            set { if (_bHome != value) { _bHome = value; RaisePropertyChanged("bHome"); } }
        }

        public string? arrString
        {
            get { return _arrString; }
            // Both strings compare by content, so reassigning an equal string is silent while null
            // versus empty counts as a change.
            set { if (_arrString != value) { _arrString = value; RaisePropertyChanged("arrString"); } }
        }

        public string? strString
        {
            get { return _strString; }
            set { if (_strString != value) { _strString = value; RaisePropertyChanged("strString"); } }
        }

        public uint iGameQuarter
        {
            get { return _iGameQuarter; }
            set { if (_iGameQuarter != value) { _iGameQuarter = value; RaisePropertyChanged("iGameQuarter"); } }
        }

        public uint bJumpBall
        {
            get { return _bJumpBall; }
            set { if (_bJumpBall != value) { _bJumpBall = value; RaisePropertyChanged("bJumpBall"); } }
        }

        public uint bLayup
        {
            get { return _bLayup; }
            set { if (_bLayup != value) { _bLayup = value; RaisePropertyChanged("bLayup"); } }
        }

        public uint bTurnover
        {
            get { return _bTurnover; }
            set { if (_bTurnover != value) { _bTurnover = value; RaisePropertyChanged("bTurnover"); } }
        }

        public uint bJumper
        {
            get { return _bJumper; }
            set { if (_bJumper != value) { _bJumper = value; RaisePropertyChanged("bJumper"); } }
        }

        public uint bLostBall
        {
            get { return _bLostBall; }
            set { if (_bLostBall != value) { _bLostBall = value; RaisePropertyChanged("bLostBall"); } }
        }

        public uint bStolen
        {
            get { return _bStolen; }
            set { if (_bStolen != value) { _bStolen = value; RaisePropertyChanged("bStolen"); } }
        }

        public uint bAssist
        {
            get { return _bAssist; }
            set { if (_bAssist != value) { _bAssist = value; RaisePropertyChanged("bAssist"); } }
        }

        public uint bBlocked
        {
            get { return _bBlocked; }
            set { if (_bBlocked != value) { _bBlocked = value; RaisePropertyChanged("bBlocked"); } }
        }

        public uint bIllegal
        {
            get { return _bIllegal; }
            set { if (_bIllegal != value) { _bIllegal = value; RaisePropertyChanged("bIllegal"); } }
        }

        public uint bBadPass
        {
            get { return _bBadPass; }
            set { if (_bBadPass != value) { _bBadPass = value; RaisePropertyChanged("bBadPass"); } }
        }

        public uint bPlayerSwap
        {
            get { return _bPlayerSwap; }
            set { if (_bPlayerSwap != value) { _bPlayerSwap = value; RaisePropertyChanged("bPlayerSwap"); } }
        }

        public uint bDefensiveFoul
        {
            get { return _bDefensiveFoul; }
            set { if (_bDefensiveFoul != value) { _bDefensiveFoul = value; RaisePropertyChanged("bDefensiveFoul"); } }
        }

        public uint bOffensiveFoul
        {
            get { return _bOffensiveFoul; }
            set { if (_bOffensiveFoul != value) { _bOffensiveFoul = value; RaisePropertyChanged("bOffensiveFoul"); } }
        }

        public uint bTeamFoul
        {
            get { return _bTeamFoul; }
            set { if (_bTeamFoul != value) { _bTeamFoul = value; RaisePropertyChanged("bTeamFoul"); } }
        }

        public uint bDefensiveRebound
        {
            get { return _bDefensiveRebound; }
            set { if (_bDefensiveRebound != value) { _bDefensiveRebound = value; RaisePropertyChanged("bDefensiveRebound"); } }
        }

        public uint bOffensiveRebound
        {
            get { return _bOffensiveRebound; }
            set { if (_bOffensiveRebound != value) { _bOffensiveRebound = value; RaisePropertyChanged("bOffensiveRebound"); } }
        }

        public uint bPersonalFoul
        {
            get { return _bPersonalFoul; }
            set { if (_bPersonalFoul != value) { _bPersonalFoul = value; RaisePropertyChanged("bPersonalFoul"); } }
        }

        public uint iHomeScore
        {
            get { return _iHomeScore; }
            set { if (_iHomeScore != value) { _iHomeScore = value; RaisePropertyChanged("iHomeScore"); } }
        }

        public uint iAwayScore
        {
            get { return _iAwayScore; }
            set { if (_iAwayScore != value) { _iAwayScore = value; RaisePropertyChanged("iAwayScore"); } }
        }

        public DateTime dtLastUpdated
        {
            get { return _dtLastUpdated; }
            // DateTime != compares ticks only and ignores Kind. Assigning a value with the same
            // ticks but a different Kind therefore raises nothing and leaves the old Kind stored.
            set { if (_dtLastUpdated != value) { _dtLastUpdated = value; RaisePropertyChanged("dtLastUpdated"); } }
        }

        public string? strFromTableName
        {
            get { return _strFromTableName; }
            set { if (_strFromTableName != value) { _strFromTableName = value; RaisePropertyChanged("strFromTableName"); } }
        }

        public uint iFromID
        {
            get { return _iFromID; }
            set { if (_iFromID != value) { _iFromID = value; RaisePropertyChanged("iFromID"); } }
        }

        public uint bDeleted
        {
            get { return _bDeleted; }
            // bDeleted is only a stored value: setting it removes nothing and does not stop other
            // setters from assigning or raising events.
            set { if (_bDeleted != value) { _bDeleted = value; RaisePropertyChanged("bDeleted"); } }
        }

        public int iPosX
        {
            get { return _iPosX; }
            // Each coordinate raises its own event, so moving a point on both axes produces two
            // notifications. A listener reacting to the first may see the new X alongside the old
            // Y.
            set { if (_iPosX != value) { _iPosX = value; RaisePropertyChanged("iPosX"); } }
        }

        public int iPosY
        {
            get { return _iPosY; }
            set { if (_iPosY != value) { _iPosY = value; RaisePropertyChanged("iPosY"); } }
        }

        public uint iHotzoneID
        {
            get { return _iHotzoneID; }
            set { if (_iHotzoneID != value) { _iHotzoneID = value; RaisePropertyChanged("iHotzoneID"); } }
        }

        public uint iHomeUnitID
        {
            get { return _iHomeUnitID; }
            set { if (_iHomeUnitID != value) { _iHomeUnitID = value; RaisePropertyChanged("iHomeUnitID"); } }
        }

        public uint iAwayUnitID
        {
            get { return _iAwayUnitID; }
            set { if (_iAwayUnitID != value) { _iAwayUnitID = value; RaisePropertyChanged("iAwayUnitID"); } }
        }

        public uint iPoints
        {
            get { return _iPoints; }
            set { if (_iPoints != value) { _iPoints = value; RaisePropertyChanged("iPoints"); } }
        }

        public uint iOrderNo
        {
            get { return _iOrderNo; }
            // iOrderNo is held as given, and nothing here checks it against other rows or keeps it
            // unique.
            set { if (_iOrderNo != value) { _iOrderNo = value; RaisePropertyChanged("iOrderNo"); } }
        }
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Protected, so a derived class can raise notifications for its own properties. The name
        /// passed must match the property's spelling, since listeners receive only that text.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            // With no subscriber the ?. skips the call entirely. Otherwise every handler runs
            // synchronously on the setter's thread before the setter returns, and an exception
            // from a handler propagates out of the setter after the field has already changed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
    }
}
