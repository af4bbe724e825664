/*
 * Holds one play-by-play record as a flat set of 48 string fields plus one bool. Each field is
 * exposed through a plain property that serializes in a fixed order for both DataContract and
 * XmlSerializer. None of the setters validates, converts or raises a change notification, so
 * values go in and come out as given. ShortName builds a display label from the primary player's
 * number and names whenever it is read. Clone makes a fresh instance of the requested type and
 * hands it to Copy, which overwrites all 49 serialized properties from this record and returns the
 * instance it was given.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelberia.Client.Editor.Api.Data
{
    /// <summary>
    /// Implements ISynergyCloneable with itself as Base, so Clone and Copy accept this class or any
    /// subclass of it. Serializable lets formatter-based serializers write the private fields
    /// directly, while DataContract and XmlSerializer go through the public properties.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://tempuri.org/")]
	public class tblPlayByPlay : INotifyPropertyChanged, ISynergyCloneable<tblPlayByPlay>
	{
		/// <summary>
		/// Every text field starts as string.Empty, so a new record serializes empty strings rather
		/// than nulls, and ShortName starts from empty names.
		/// </summary>
		private string _iSynergyPlayByPlayID = string.Empty;
		
		/// <summary>
		/// Ids, clocks, scores and positions are all held as strings whatever their prefix. Nothing
		/// in this class parses them or checks their range, so any text, including null, can be
		/// stored.
		/// </summary>
		private string _iGameID = string.Empty;
		
		private string _iLoggerID = string.Empty;
		
		private string _iPossessionEventID = string.Empty;
		
		private string _iPrimaryPlayerID = string.Empty;
		
		private string _iSecondaryPlayerID = string.Empty;
		
		/// <summary>
		/// The clock is kept both as this text field and as iGameClock. The two are independent,
		/// and nothing here keeps them in step.
		/// </summary>
		private string _strGameClock = string.Empty;
		
		private string _iGameClock = string.Empty;
		
		private string _iShotClock = string.Empty;
		
		/// <summary>
		/// The b-prefixed members are strings, not bools. The class never reads their contents, so
		/// callers decide what text marks true or false.
		/// </summary>
		private string _bHome = string.Empty;
		
		/// <summary>
		/// Held as one string like the other members; the class does not split or join it.
		/// </summary>
		private string _arrString = string.Empty;
		
		private string _strString = string.Empty;
		
		private string _iGameQuarter = string.Empty;
		
		private string _bJumpBall = string.Empty;
		
		private string _bLayup = string.Empty;
		
		private string _bTurnover = string.Empty;

		private string _bJumper = string.Empty;

		private string _bLostBall = string.Empty;

		private string _bStolen = string.Empty;

		private string _bAssist = string.Empty;

		private string _bBlocked = string.Empty;

		private string _bIllegal = string.Empty;

		private string _bBadPass = string.Empty;

		private string _bPlayerSwap = string.Empty;

		private string _bDefensiveFoul = string.Empty;

		private string _bOffensiveFoul = string.Empty;

		private string _bTeamFoul = string.Empty;

		private string _bDefensiveRebound = string.Empty;

		private string _bOffensiveRebound = string.Empty;

		private string _bPersonalFoul = string.Empty;

		private string _iHomeScore = string.Empty;

		private string _iAwayScore = string.Empty;
		
		/// <summary>
		/// Kept as text; no date parsing or formatting happens here, so the format is whatever the
		/// code that set it wrote.
		/// </summary>
		private string _dtLastUpdated = string.Empty;
		
		private string _strFromTableName = string.Empty;
		
		private string _iFromID = string.Empty;
		
		/// <summary>
		/// This member is copied and serialized like the others, and nothing in this class filters
		/// records by it.
		/// </summary>
		private string _bDeleted = string.Empty;
		
		private string _iPosX = string.Empty;
		
		private string _iPosY = string.Empty;
		
		private string _iHotzoneID = string.Empty;
		
		private string _iHomeUnitID = string.Empty;
		
		private string _iAwayUnitID = string.Empty;
		
		private string _iPoints = string.Empty;
		
		/// <summary>
		/// The primary player's names and number feed ShortName. It is computed on every read and
		/// never cached, so changing any of them changes the label at once.
		/// </summary>
		private string _strPrimaryPlayerFName = string.Empty;
		
		private string _strPrimaryPlayerLName = string.Empty;
		
		private string _strSecondaryPlayerFName = string.Empty;
		
		/// <summary>
		/// Declared between the secondary first and last names, but serialized order comes from the
		/// Order values and not from where a field is declared.
		/// </summary>
		private string _iPrimaryPlayerNumber = string.Empty;
	
		private string _strSecondaryPlayerLName = string.Empty;
	
		private string _iSecondaryPlayerNumber = string.Empty;
	
		/// <summary>
		/// The only member that is not a string; it is false by default and is serialized like any
		/// other member.
		/// </summary>
		private bool _bEnabled = false;
	
		/// <summary>
		/// Does nothing beyond the field initializers. A parameterless constructor is what the
		/// new() constraint in Clone and XmlSerializer deserialization need.
		/// </summary>
		public tblPlayByPlay()
		{
		}
		
		/// <summary>
		/// Order values 1 to 49 fix the element order in both DataContract and XML output, so
		/// renumbering or reordering them changes the serialized layout.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=1)]
		[System.Xml.Serialization.XmlElementAttribute(Order=1)]
		public string iSynergyPlayByPlayID {
			get {
				return this._iSynergyPlayByPlayID;
			}
			// Setters store the value as given, including null, and raise no PropertyChanged
			// event; the same holds for every property below.
			set {
				this._iSynergyPlayByPlayID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		[System.Xml.Serialization.XmlElementAttribute(Order=2)]
		public string iGameID {
			get {
				return this._iGameID;
			}
			set {
				this._iGameID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=3)]
		[System.Xml.Serialization.XmlElementAttribute(Order=3)]
		public string iLoggerID {
			get {
				return this._iLoggerID;
			}
			set {
				this._iLoggerID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		[System.Xml.Serialization.XmlElementAttribute(Order=4)]
		public string iPossessionEventID {
			get {
				return this._iPossessionEventID;
			}
			set {
				this._iPossessionEventID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=5)]
		[System.Xml.Serialization.XmlElementAttribute(Order=5)]
		public string iPrimaryPlayerID {
			get {
				return this._iPrimaryPlayerID;
			}
			set {
				this._iPrimaryPlayerID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		[System.Xml.Serialization.XmlElementAttribute(Order=6)]
		public string iSecondaryPlayerID {
			get {
				return this._iSecondaryPlayerID;
			}
			set {
				this._iSecondaryPlayerID = value;
			}
		}
		
		/// <summary>
		/// Free text with no format enforced; it is stored and copied separately from the
		/// numeric-named clock fields.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=7)]
		[System.Xml.Serialization.XmlElementAttribute(Order=7)]
		public string strGameClock {
			get {
				return this._strGameClock;
			}
			set {
				this._strGameClock = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=8)]
		[System.Xml.Serialization.XmlElementAttribute(Order=8)]
		public string iGameClock {
			get {
				return this._iGameClock;
			}
			set {
				this._iGameClock = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=9)]
		[System.Xml.Serialization.XmlElementAttribute(Order=9)]
		public string iShotClock {
			get {
				return this._iShotClock;
			}
			set {
				this._iShotClock = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=10)]
		[System.Xml.Serialization.XmlElementAttribute(Order=10)]
		public string bHome {
			get {
				return this._bHome;
			}
			set {
				this._bHome = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=11)]
		[System.Xml.Serialization.XmlElementAttribute(Order=11)]
		public string arrString {
			get {
				return this._arrString;
			}
			set {
				this._arrString = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=12)]
		[System.Xml.Serialization.XmlElementAttribute(Order=12)]
		public string strString {
			get {
				return this._strString;
			}
			set {
				this._strString = value;
			}
		}
		
		/// <summary>
		/// A string, so a value such as "2" and a value such as "02" count as different values
		/// wherever strings are compared.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=13)]
		[System.Xml.Serialization.XmlElementAttribute(Order=13)]
		public string iGameQuarter {
			get {
				return this._iGameQuarter;
			}
			set {
				this._iGameQuarter = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=14)]
		[System.Xml.Serialization.XmlElementAttribute(Order=14)]
		public string bJumpBall {
			get {
				return this._bJumpBall;
			}
			set {
				this._bJumpBall = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=15)]
		[System.Xml.Serialization.XmlElementAttribute(Order=15)]
		public string bLayup {
			get {
				return this._bLayup;
			}
			set {
				this._bLayup = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=16)]
		[System.Xml.Serialization.XmlElementAttribute(Order=16)]
		public string bTurnover {
			get {
				return this._bTurnover;
			}
			set {
				this._bTurnover = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=17)]
		[System.Xml.Serialization.XmlElementAttribute(Order=17)]
		public string bJumper {
			get {
				return this._bJumper;
			}
			set {
				this._bJumper = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=18)]
		[System.Xml.Serialization.XmlElementAttribute(Order=18)]
		public string bLostBall {
			get {
				return this._bLostBall;
			}
			set {
				this._bLostBall = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=19)]
		[System.Xml.Serialization.XmlElementAttribute(Order=19)]
		public string bStolen {
			get {
				return this._bStolen;
			}
			set {
				this._bStolen = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=20)]
		[System.Xml.Serialization.XmlElementAttribute(Order=20)]
		public string bAssist {
			get {
				return this._bAssist;
			}
			set {
				this._bAssist = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=21)]
		[System.Xml.Serialization.XmlElementAttribute(Order=21)]
		public string bBlocked {
			get {
				return this._bBlocked;
			}
			set {
				this._bBlocked = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=22)]
		[System.Xml.Serialization.XmlElementAttribute(Order=22)]
		public string bIllegal {
			get {
				return this._bIllegal;
			}
			set {
				this._bIllegal = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=23)]
		[System.Xml.Serialization.XmlElementAttribute(Order=23)]
		public string bBadPass {
			get {
				return this._bBadPass;
			}
			set {
				this._bBadPass = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=24)]
		[System.Xml.Serialization.XmlElementAttribute(Order=24)]
		public string bPlayerSwap {
			get {
				return this._bPlayerSwap;
			}
			set {
				this._bPlayerSwap = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=25)]
		[System.Xml.Serialization.XmlElementAttribute(Order=25)]
		public string bDefensiveFoul {
			get {
				return this._bDefensiveFoul;
			}
			set {
				this._bDefensiveFoul = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=26)]
		[System.Xml.Serialization.XmlElementAttribute(Order=26)]
		public string bOffensiveFoul {
			get {
				return this._bOffensiveFoul;
			}
			set {
				this._bOffensiveFoul = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=27)]
		[System.Xml.Serialization.XmlElementAttribute(Order=27)]
		public string bTeamFoul {
			get {
				return this._bTeamFoul;
			}
			set {
				this._bTeamFoul = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=28)]
		[System.Xml.Serialization.XmlElementAttribute(Order=28)]
		public string bDefensiveRebound {
			get {
				return this._bDefensiveRebound;
			}
			set {
				this._bDefensiveRebound = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=29)]
		[System.Xml.Serialization.XmlElementAttribute(Order=29)]
		public string bOffensiveRebound {
			get {
				return this._bOffensiveRebound;
			}
			set {
				this._bOffensiveRebound = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=30)]
		[System.Xml.Serialization.XmlElementAttribute(Order=30)]
		public string bPersonalFoul {
			get {
				return this._bPersonalFoul;
			}
			set {
				this._bPersonalFoul = value;
			}
		}
		
		/// <summary>
		/// Scores are text. Ordinal string comparison would put "10" before "9", so parse the
		/// scores before ordering or summing them.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=31)]
		[System.Xml.Serialization.XmlElementAttribute(Order=31)]
		public string iHomeScore {
			get {
				return this._iHomeScore;
			}
			set {
				this._iHomeScore = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=32)]
		[System.Xml.Serialization.XmlElementAttribute(Order=32)]
		public string iAwayScore {
			get {
				return this._iAwayScore;
			}
			set {
				this._iAwayScore = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=33)]
		[System.Xml.Serialization.XmlElementAttribute(Order=33)]
		public string dtLastUpdated {
			get {
				return this._dtLastUpdated;
			}
			set {
				this._dtLastUpdated = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=34)]
		[System.Xml.Serialization.XmlElementAttribute(Order=34)]
		public string strFromTableName {
			get {
				return this._strFromTableName;
			}
			set {
				this._strFromTableName = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=35)]
		[System.Xml.Serialization.XmlElementAttribute(Order=35)]
		public string iFromID {
			get {
				return this._iFromID;
			}
			set {
				this._iFromID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=36)]
		[System.Xml.Serialization.XmlElementAttribute(Order=36)]
		public string bDeleted {
			get {
				return this._bDeleted;
			}
			set {
				this._bDeleted = value;
			}
		}
		
		/// <summary>
		/// Coordinates are text as well; no bounds are applied, and the class does no arithmetic on
		/// them.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=37)]
		[System.Xml.Serialization.XmlElementAttribute(Order=37)]
		public string iPosX {
			get {
				return this._iPosX;
			}
			set {
				this._iPosX = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=38)]
		[System.Xml.Serialization.XmlElementAttribute(Order=38)]
		public string iPosY {
			get {
				return this._iPosY;
			}
			set {
				this._iPosY = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=39)]
		[System.Xml.Serialization.XmlElementAttribute(Order=39)]
		public string iHotzoneID {
			get {
				return this._iHotzoneID;
			}
			set {
				this._iHotzoneID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=40)]
		[System.Xml.Serialization.XmlElementAttribute(Order=40)]
		public string iHomeUnitID {
			get {
				return this._iHomeUnitID;
			}
			set {
				this._iHomeUnitID = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=41)]
		[System.Xml.Serialization.XmlElementAttribute(Order=41)]
		public string iAwayUnitID {
			get {
				return this._iAwayUnitID;
			}
			set {
				this._iAwayUnitID = value;
			}
		}
		
		/// <summary>
		/// Stored independently of the two score members; nothing here recomputes a score from it
		/// or checks it against them.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=42)]
		[System.Xml.Serialization.XmlElementAttribute(Order=42)]
		public string iPoints {
			get {
				return this._iPoints;
			}
			set {
				this._iPoints = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=43)]
		[System.Xml.Serialization.XmlElementAttribute(Order=43)]
		public string strPrimaryPlayerFName {
			get {
				return this._strPrimaryPlayerFName;
			}
			set {
				this._strPrimaryPlayerFName = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=44)]
		[System.Xml.Serialization.XmlElementAttribute(Order=44)]
		public string strPrimaryPlayerLName {
			get {
				return this._strPrimaryPlayerLName;
			}
			set {
				this._strPrimaryPlayerLName = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=45)]
		[System.Xml.Serialization.XmlElementAttribute(Order=45)]
		public string strSecondaryPlayerFName {
			get {
				return this._strSecondaryPlayerFName;
			}
			set {
				this._strSecondaryPlayerFName = value;
			}
		}
		
		/// <summary>
		/// Concatenated straight into ShortName after "#". A null or empty value gives the prefix
		/// "# " in both cases.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=46)]
		[System.Xml.Serialization.XmlElementAttribute(Order=46)]
		public string iPrimaryPlayerNumber {
			get {
				return this._iPrimaryPlayerNumber;
			}
			set {
				this._iPrimaryPlayerNumber = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=47)]
		[System.Xml.Serialization.XmlElementAttribute(Order=47)]
		public string strSecondaryPlayerLName {
			get {
				return this._strSecondaryPlayerLName;
			}
			set {
				this._strSecondaryPlayerLName = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=48)]
		[System.Xml.Serialization.XmlElementAttribute(Order=48)]
		public string iSecondaryPlayerNumber {
			get {
				return this._iSecondaryPlayerNumber;
			}
			set {
				this._iSecondaryPlayerNumber = value;
			}
		}
		
		/// <summary>
		/// The only bool property. Copy carries it over like the rest, and XmlSerializer writes it
		/// as true or false.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=49)]
		[System.Xml.Serialization.XmlElementAttribute(Order=49)]
		public bool bEnabled {
			get {
				return this._bEnabled;
			}
			set {
				this._bEnabled = value;
			}
		}

		/// <summary>
		/// A derived, read-only label. IgnoreDataMember keeps it out of DataContract output, and
		/// XmlSerializer skips it because it has no setter.
		/// </summary>
		[IgnoreDataMember]
		public string ShortName
		{
			get
			{
				// Null names are treated as empty, so the length checks below never throw.
				var fName = strPrimaryPlayerFName ?? string.Empty;
				var lName = strPrimaryPlayerLName ?? string.Empty;
				// When both names are empty, no label is returned at all, not even the number
				// prefix.
				if (fName.Length == 0 && lName.Length == 0)
				{
				    return string.Empty;
				}
				// String concatenation treats a null number as empty, so the prefix is then "# ".
				var shortName = "#" + iPrimaryPlayerNumber + " ";
				// Lengths are measured before trimming, and the initial is the first character of
				// the untrimmed first name. Examples with number "7": "Abc"/"Defg" gives "#7 A.
				// Defg"; "A"/"Defg" gives "#7 Defg"; "Abc"/"D" gives "#7 Abc"; ""/"D" falls to the
				// last branch and gives "#7 ".
				if (fName.Length > 1 &&
				    lName.Length > 1)
				    shortName += fName.Substring(0, 1) + ". " + lName.Trim();
				else if (lName.Length > 1)
				    shortName += lName.Trim();
				else shortName += fName.Trim();
				return shortName;
			}
		}

		/// <summary>
		/// Subscribers are notified only through RaisePropertyChanged. The setters shown never call
		/// it, so bindings see a change only when a caller or subclass raises it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void RaisePropertyChanged(string property)
		{
			// Does nothing when there are no subscribers. Otherwise each handler gets this record
			// and the property name exactly as passed, with no check that the name exists.
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
		}
		
		/// <summary>
		/// new T() runs the parameterless constructor, then Copy overwrites all 49 serialized
		/// properties. The result matches this record on every serialized value while keeping its
		/// own type T, and it starts with no PropertyChanged subscribers.
		/// </summary>
		public T Clone<T>() where T : tblPlayByPlay, new()
		{
			return (Copy(new T())); 
		}
		
		/// <summary>
		/// Writes into the caller's instance and returns that same instance, so clone must not be
		/// null. Members that only a subclass adds keep whatever values clone already held.
		/// </summary>
		public T Copy<T>(T clone) where T : tblPlayByPlay
		{
			// Each assignment is independent, so the order here has no effect; it does not follow
			// the Order numbers, for example the primary number is copied before the secondary
			// first name.
			clone.iSynergyPlayByPlayID = iSynergyPlayByPlayID;
			clone.iGameID = iGameID;
			clone.iLoggerID = iLoggerID;
			clone.iPossessionEventID = iPossessionEventID;
			clone.iPrimaryPlayerID = iPrimaryPlayerID;
			clone.iSecondaryPlayerID = iSecondaryPlayerID;
			clone.strGameClock = strGameClock;
			clone.iGameClock = iGameClock;
			clone.iShotClock = iShotClock;
			clone.bHome = bHome;
			clone.arrString = arrString;
			clone.strString = strString;
			clone.iGameQuarter = iGameQuarter;
			clone.bJumpBall = bJumpBall;
			clone.bLayup = bLayup;
			clone.bTurnover = bTurnover;
			clone.bJumper = bJumper;
			clone.bLostBall = bLostBall;
			clone.bStolen = bStolen;
			clone.bAssist = bAssist;
			clone.bBlocked = bBlocked;
			clone.bIllegal = bIllegal;
			clone.bBadPass = bBadPass;
			clone.bPlayerSwap = bPlayerSwap;
			clone.bDefensiveFoul = bDefensiveFoul;
			clone.bOffensiveFoul = bOffensiveFoul;
			clone.bTeamFoul = bTeamFoul;
			clone.bDefensiveRebound = bDefensiveRebound;
			clone.bOffensiveRebound = bOffensiveRebound;
			clone.bPersonalFoul = bPersonalFoul;
			// The scores are copied as text, unchanged, with no check against iPoints.
			clone.iHomeScore = iHomeScore;
			clone.iAwayScore = iAwayScore;
			clone.dtLastUpdated = dtLastUpdated;
			clone.strFromTableName = strFromTableName;
			clone.iFromID = iFromID;
			clone.bDeleted = bDeleted;
			clone.iPosX = iPosX;
			clone.iPosY = iPosY;
			clone.iHotzoneID = iHotzoneID;
			clone.iHomeUnitID = iHomeUnitID;
			clone.iAwayUnitID = iAwayUnitID;
			clone.iPoints = iPoints;
			clone.strPrimaryPlayerFName = strPrimaryPlayerFName;
			clone.strPrimaryPlayerLName = strPrimaryPlayerLName;
			clone.iPrimaryPlayerNumber = iPrimaryPlayerNumber;
			clone.strSecondaryPlayerFName = strSecondaryPlayerFName;
			clone.strSecondaryPlayerLName = strSecondaryPlayerLName;
			clone.iSecondaryPlayerNumber = iSecondaryPlayerNumber;
			// The bool is copied last and, like every string above, replaces whatever clone held.
			clone.bEnabled = bEnabled;
			return clone;
		}
	}
}
