/*
 * Holds game, team, score, clock, segment, asset and player values plus a list of tblPlayByPlay
 * entries, serialized through both DataContract and XmlSerializer. Most setters pass the incoming
 * value to a Changing hook, store it, call a Changed hook and then raise PropertyChanged by name
 * through RaisePropertyChanged; nine stored properties skip the notification. strGameClock is not
 * stored but read from the first PbPData entry. Clone creates a new instance of the requested
 * subtype and has Copy run the base type's copy and then assign each scalar value. It then clones
 * each PbPData entry into the new object's collection.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Pelberia.Client.Editor.Api.Data
{
    /// <summary>
    /// Both serializers see the same stored members in the same order, 1 through 41, because each
    /// DataMember Order matches its XmlElement or XmlArray Order. Keeping the two numbers equal on
    /// any new member keeps the DataContract and XML layouts aligned. strGameClock carries neither
    /// attribute and is left out of both.
    /// </summary>
    [Serializable()]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
	public class tblPossessions : tblClipEdits, ISynergyCloneable<tblPossessions>
    {
		#region iGameID

		/// <summary>
		/// iGameID and iEncodingSystemID run their hooks but raise no PropertyChanged, so a binding
		/// on either is not refreshed when it is set.
		/// </summary>
		private string _iGameID = string.Empty;
		[DataMember(Order = 1)]
		[XmlElement(Order = 1)]
		public string iGameID
		{
			get
			{
				return _iGameID;
			}
			// The Changing hook receives the incoming value while the field still holds the old
			// one, so an override can compare both. The Changed hook runs after the store and, in
			// the notifying properties, before PropertyChanged, so handlers see any work it did.
			set
			{
				OniGameIDChanging(value);
				_iGameID = value;
				OniGameIDChanged();
			}
		}
		/// <summary>
		/// The hooks return nothing, so the value is stored whatever an override does unless that
		/// override throws; the base versions do nothing.
		/// </summary>
		protected virtual void OniGameIDChanging(string value) { }
		protected virtual void OniGameIDChanged() { }
		#endregion

		#region iEncodingSystemID

		/// <summary>
		/// Starts at 1, while iEncodingVersion and the int fields start at 0; a Byte holds only 0
		/// to 255.
		/// </summary>
		private Byte _iEncodingSystemID = 1;
		[DataMember(Order = 2)]
		[XmlElement(Order = 2)]
		public Byte iEncodingSystemID
		{
			get
			{
				return _iEncodingSystemID;
			}
			set
			{
				OniEncodingSystemIDChanging(value);
				_iEncodingSystemID = value;
				OniEncodingSystemIDChanged();
			}
		}
		protected virtual void OniEncodingSystemIDChanging(Byte value) { }
		protected virtual void OniEncodingSystemIDChanged() { }
		#endregion

		#region strHomeName

		private string _strHomeName = string.Empty;
		[DataMember(Order = 3)]
		[XmlElement(Order = 3)]
		public string strHomeName
		{
			get
			{
				return _strHomeName;
			}
			set
			{
				OnstrHomeNameChanging(value);
				_strHomeName = value;
				OnstrHomeNameChanged();
				// The name string must match the property name exactly, or bindings listening for
				// strHomeName will not update; the same holds for every RaisePropertyChanged call
				// below.
				RaisePropertyChanged("strHomeName");
			}
		}
		protected virtual void OnstrHomeNameChanging(string value) { }
		protected virtual void OnstrHomeNameChanged() { }
		#endregion

		#region strHomeShort

		/// <summary>
		/// strHomeShort and strHomeAbbr, like the away values below, are set independently of
		/// strHomeName; nothing here derives one from another.
		/// </summary>
		private string _strHomeShort = string.Empty;
		[DataMember(Order = 4)]
		[XmlElement(Order = 4)]
		public string strHomeShort
		{
			get
			{
				return _strHomeShort;
			}
			set
			{
				OnstrHomeShortChanging(value);
				_strHomeShort = value;
				OnstrHomeShortChanged();
				RaisePropertyChanged("strHomeShort");
			}
		}
		protected virtual void OnstrHomeShortChanging(string value) { }
		protected virtual void OnstrHomeShortChanged() { }
		#endregion

		#region strHomeAbbr

		private string _strHomeAbbr = string.Empty;
		[DataMember(Order = 5)]
		[XmlElement(Order = 5)]
		public string strHomeAbbr
		{
			get
			{
				return _strHomeAbbr;
			}
			set
			{
				OnstrHomeAbbrChanging(value);
				_strHomeAbbr = value;
				OnstrHomeAbbrChanged();
				RaisePropertyChanged("strHomeAbbr");
			}
		}
		protected virtual void OnstrHomeAbbrChanging(string value) { }
		protected virtual void OnstrHomeAbbrChanged() { }
		#endregion

		#region strAwayName

		private string _strAwayName = string.Empty;
		[DataMember(Order = 6)]
		[XmlElement(Order = 6)]
		public string strAwayName
		{
			get
			{
				return _strAwayName;
			}
			set
			{
				OnstrAwayNameChanging(value);
				_strAwayName = value;
				OnstrAwayNameChanged();
				RaisePropertyChanged("strAwayName");
			}
		}
		protected virtual void OnstrAwayNameChanging(string value) { }
		protected virtual void OnstrAwayNameChanged() { }
		#endregion

		#region strAwayShort

		private string _strAwayShort = string.Empty;
		[DataMember(Order = 7)]
		[XmlElement(Order = 7)]
		public string strAwayShort
		{
			get
			{
				return _strAwayShort;
			}
			set
			{
				OnstrAwayShortChanging(value);
				_strAwayShort = value;
				OnstrAwayShortChanged();
				RaisePropertyChanged("strAwayShort");
			}
		}
		protected virtual void OnstrAwayShortChanging(string value) { }
		protected virtual void OnstrAwayShortChanged() { }
		#endregion

		#region strAwayAbbr

		private string _strAwayAbbr = string.Empty;
		[DataMember(Order = 8)]
		[XmlElement(Order = 8)]
		public string strAwayAbbr
		{
			get
			{
				return _strAwayAbbr;
			}
			set
			{
				OnstrAwayAbbrChanging(value);
				_strAwayAbbr = value;
				OnstrAwayAbbrChanged();
				RaisePropertyChanged("strAwayAbbr");
			}
		}
		protected virtual void OnstrAwayAbbrChanging(string value) { }
		protected virtual void OnstrAwayAbbrChanged() { }
		#endregion

		#region strPlayString

		private string _strPlayString = string.Empty;
		[DataMember(Order = 9)]
		[XmlElement(Order = 9)]
		public string strPlayString
		{
			get
			{
				return _strPlayString;
			}
			set
			{
				OnstrPlayStringChanging(value);
				_strPlayString = value;
				OnstrPlayStringChanged();
				RaisePropertyChanged("strPlayString");
			}
		}
		protected virtual void OnstrPlayStringChanging(string value) { }
		protected virtual void OnstrPlayStringChanged() { }
		#endregion

		#region arrPlayString

		/// <summary>
		/// Typed as a plain string despite its name and stored as given, with no splitting or
		/// parsing here.
		/// </summary>
		private string _arrPlayString = string.Empty;
		[DataMember(Order = 10)]
		[XmlElement(Order = 10)]
		public string arrPlayString
		{
			get
			{
				return _arrPlayString;
			}
			set
			{
				OnarrPlayStringChanging(value);
				_arrPlayString = value;
				OnarrPlayStringChanged();
				RaisePropertyChanged("arrPlayString");
			}
		}
		protected virtual void OnarrPlayStringChanging(string value) { }
		protected virtual void OnarrPlayStringChanged() { }
		#endregion

		#region dtGameDate

		/// <summary>
		/// A new instance holds DateTime.MaxValue.
		/// </summary>
		private DateTime _dtGameDate = DateTime.MaxValue;
		[DataMember(Order = 11)]
		[XmlElement(Order = 11)]
		public DateTime dtGameDate
		{
			get
			{
				return _dtGameDate;
			}
			set
			{
				OndtGameDateChanging(value);
				_dtGameDate = value;
				OndtGameDateChanged();
				RaisePropertyChanged("dtGameDate");
			}
		}
		protected virtual void OndtGameDateChanging(DateTime value) { }
		protected virtual void OndtGameDateChanged() { }
		#endregion

		#region strGameName

		private string _strGameName = string.Empty;
		[DataMember(Order = 12)]
		[XmlElement(Order = 12)]
		public string strGameName
		{
			get
			{
				return _strGameName;
			}
			set
			{
				OnstrGameNameChanging(value);
				_strGameName = value;
				OnstrGameNameChanged();
				RaisePropertyChanged("strGameName");
			}
		}
		protected virtual void OnstrGameNameChanging(string value) { }
		protected virtual void OnstrGameNameChanged() { }
		#endregion

		#region strAbbrGameName

		/// <summary>
		/// strGameName and strAbbrGameName are independent; setting one does not derive or update
		/// the other.
		/// </summary>
		private string _strAbbrGameName = string.Empty;
		[DataMember(Order = 13)]
		[XmlElement(Order = 13)]
		public string strAbbrGameName
		{
			get
			{
				return _strAbbrGameName;
			}
			set
			{
				OnstrAbbrGameNameChanging(value);
				_strAbbrGameName = value;
				OnstrAbbrGameNameChanged();
				RaisePropertyChanged("strAbbrGameName");
			}
		}
		protected virtual void OnstrAbbrGameNameChanging(string value) { }
		protected virtual void OnstrAbbrGameNameChanged() { }
		#endregion

		#region dtClipAdded

		/// <summary>
		/// Both clip timestamps start at DateTime.MaxValue like dtGameDate; nothing here requires
		/// dtClipLastUpdated to be at or after dtClipAdded.
		/// </summary>
		private DateTime _dtClipAdded = DateTime.MaxValue;
		[DataMember(Order = 14)]
		[XmlElement(Order = 14)]
		public DateTime dtClipAdded
		{
			get
			{
				return _dtClipAdded;
			}
			set
			{
				OndtClipAddedChanging(value);
				_dtClipAdded = value;
				OndtClipAddedChanged();
				RaisePropertyChanged("dtClipAdded");
			}
		}
		protected virtual void OndtClipAddedChanging(DateTime value) { }
		protected virtual void OndtClipAddedChanged() { }
		#endregion

		#region dtClipLastUpdated

		private DateTime _dtClipLastUpdated = DateTime.MaxValue;
		[DataMember(Order = 15)]
		[XmlElement(Order = 15)]
		public DateTime dtClipLastUpdated
		{
			get
			{
				return _dtClipLastUpdated;
			}
			set
			{
				OndtClipLastUpdatedChanging(value);
				_dtClipLastUpdated = value;
				OndtClipLastUpdatedChanged();
				RaisePropertyChanged("dtClipLastUpdated");
			}
		}
		protected virtual void OndtClipLastUpdatedChanging(DateTime value) { }
		protected virtual void OndtClipLastUpdatedChanged() { }
		#endregion

		#region iEncoderSegmentNo

		/// <summary>
		/// iEncoderSegmentNo, iSegmentEventID and iSegmentEventNo are strings, stored as given
		/// without parsing or range checks.
		/// </summary>
		private string _iEncoderSegmentNo = string.Empty;
		[DataMember(Order = 16)]
		[XmlElement(Order = 16)]
		public string iEncoderSegmentNo
		{
			get
			{
				return _iEncoderSegmentNo;
			}
			set
			{
				OniEncoderSegmentNoChanging(value);
				_iEncoderSegmentNo = value;
				OniEncoderSegmentNoChanged();
				RaisePropertyChanged("iEncoderSegmentNo");
			}
		}
		protected virtual void OniEncoderSegmentNoChanging(string value) { }
		protected virtual void OniEncoderSegmentNoChanged() { }
		#endregion

		#region iSegmentEventID

		private string _iSegmentEventID = string.Empty;
		[DataMember(Order = 17)]
		[XmlElement(Order = 17)]
		public string iSegmentEventID
		{
			get
			{
				return _iSegmentEventID;
			}
			// Unlike iEncoderSegmentNo and iSegmentEventNo, this setter raises no PropertyChanged.
			set
			{
				OniSegmentEventIDChanging(value);
				_iSegmentEventID = value;
				OniSegmentEventIDChanged();
			}
		}
		protected virtual void OniSegmentEventIDChanging(string value) { }
		protected virtual void OniSegmentEventIDChanged() { }
		#endregion

		#region iSegmentEventNo

		private string _iSegmentEventNo = string.Empty;
		[DataMember(Order = 18)]
		[XmlElement(Order = 18)]
		public string iSegmentEventNo
		{
			get
			{
				return _iSegmentEventNo;
			}
			set
			{
				OniSegmentEventNoChanging(value);
				_iSegmentEventNo = value;
				OniSegmentEventNoChanged();
				RaisePropertyChanged("iSegmentEventNo");
			}
		}
		protected virtual void OniSegmentEventNoChanging(string value) { }
		protected virtual void OniSegmentEventNoChanged() { }
		#endregion

		#region iPIIAwareAssetID

		/// <summary>
		/// iPIIAwareAssetID, iPSmoothAwareAssetID and iPTSAssetID each run their hooks but raise no
		/// PropertyChanged.
		/// </summary>
		private string _iPIIAwareAssetID = string.Empty;
		[DataMember(Order = 19)]
		[XmlElement(Order = 19)]
		public string iPIIAwareAssetID
		{
			get
			{
				return _iPIIAwareAssetID;
			}
			set
			{
				OniPIIAwareAssetIDChanging(value);
				_iPIIAwareAssetID = value;
				OniPIIAwareAssetIDChanged();
			}
		}
		protected virtual void OniPIIAwareAssetIDChanging(string value) { }
		protected virtual void OniPIIAwareAssetIDChanged() { }
		#endregion

		#region iPSmoothAwareAssetID

		private string _iPSmoothAwareAssetID = string.Empty;
		[DataMember(Order = 20)]
		[XmlElement(Order = 20)]
		public string iPSmoothAwareAssetID
		{
			get
			{
				return _iPSmoothAwareAssetID;
			}
			set
			{
				OniPSmoothAwareAssetIDChanging(value);
				_iPSmoothAwareAssetID = value;
				OniPSmoothAwareAssetIDChanged();
			}
		}
		protected virtual void OniPSmoothAwareAssetIDChanging(string value) { }
		protected virtual void OniPSmoothAwareAssetIDChanged() { }
		#endregion

		#region iPTSAssetID

		private string _iPTSAssetID = string.Empty;
		[DataMember(Order = 21)]
		[XmlElement(Order = 21)]
		public string iPTSAssetID
		{
			get
			{
				return _iPTSAssetID;
			}
			set
			{
				OniPTSAssetIDChanging(value);
				_iPTSAssetID = value;
				OniPTSAssetIDChanged();
			}
		}
		protected virtual void OniPTSAssetIDChanging(string value) { }
		protected virtual void OniPTSAssetIDChanged() { }
		#endregion

		#region bHomeEvent

		/// <summary>
		/// Starts as true, the only stored bool in this class that does not start false.
		/// </summary>
		private bool _bHomeEvent = true;
		[DataMember(Order = 22)]
		[XmlElement(Order = 22)]
		public bool bHomeEvent
		{
			get
			{
				return _bHomeEvent;
			}
			set
			{
				OnbHomeEventChanging(value);
				_bHomeEvent = value;
				OnbHomeEventChanged();
				RaisePropertyChanged("bHomeEvent");
			}
		}
		protected virtual void OnbHomeEventChanging(bool value) { }
		protected virtual void OnbHomeEventChanged() { }
		#endregion

		#region iTeamIDA

		/// <summary>
		/// iTeamIDA and iTeamIDB are strings that raise no notification, unlike the home and away
		/// name fields above, which all notify.
		/// </summary>
		private string _iTeamIDA = string.Empty;
		[DataMember(Order = 23)]
		[XmlElement(Order = 23)]
		public string iTeamIDA
		{
			get
			{
				return _iTeamIDA;
			}
			set
			{
				OniTeamIDAChanging(value);
				_iTeamIDA = value;
				OniTeamIDAChanged();
			}
		}
		protected virtual void OniTeamIDAChanging(string value) { }
		protected virtual void OniTeamIDAChanged() { }
		#endregion

		#region iTeamIDB

		private string _iTeamIDB = string.Empty;
		[DataMember(Order = 24)]
		[XmlElement(Order = 24)]
		public string iTeamIDB
		{
			get
			{
				return _iTeamIDB;
			}
			set
			{
				OniTeamIDBChanging(value);
				_iTeamIDB = value;
				OniTeamIDBChanged();
			}
		}
		protected virtual void OniTeamIDBChanging(string value) { }
		protected virtual void OniTeamIDBChanged() { }
		#endregion
		
		#region iSeasonTagID

		/// <summary>
		/// No range check: zero and negative values are stored as given, and zero is also the
		/// default.
		/// </summary>
		private int _iSeasonTagID = 0;
		[DataMember(Order = 25)]
		[XmlElement(Order = 25)]
		public int iSeasonTagID
		{
			get
			{
				return _iSeasonTagID;
			}
			set
			{
				OniSeasonTagIDChanging(value);
				_iSeasonTagID = value;
				OniSeasonTagIDChanged();
				RaisePropertyChanged("iSeasonTagID");
			}
		}
		protected virtual void OniSeasonTagIDChanging(int value) { }
		protected virtual void OniSeasonTagIDChanged() { }
		#endregion

		#region iLeagueID

		/// <summary>
		/// iLeagueID is the only int property here that raises no PropertyChanged.
		/// </summary>
		private int _iLeagueID = 0;
		[DataMember(Order = 26)]
		[XmlElement(Order = 26)]
		public int iLeagueID
		{
			get
			{
				return _iLeagueID;
			}
			set
			{
				OniLeagueIDChanging(value);
				_iLeagueID = value;
				OniLeagueIDChanged();
			}
		}
		protected virtual void OniLeagueIDChanging(int value) { }
		protected virtual void OniLeagueIDChanged() { }
		#endregion

		#region iGameQuarter

		private int _iGameQuarter = 0;
		[DataMember(Order = 27)]
		[XmlElement(Order = 27)]
		public int iGameQuarter
		{
			get
			{
				return _iGameQuarter;
			}
			set
			{
				OniGameQuarterChanging(value);
				_iGameQuarter = value;
				OniGameQuarterChanged();
				RaisePropertyChanged("iGameQuarter");
			}
		}
		protected virtual void OniGameQuarterChanging(int value) { }
		protected virtual void OniGameQuarterChanged() { }
		#endregion

		#region strClock

		/// <summary>
		/// strClock holds a DateTime, not a string, and defaults to DateTime.MaxValue; strShotClock
		/// below is a string defaulting to empty.
		/// </summary>
		private DateTime _strClock = DateTime.MaxValue;
		[DataMember(Order = 28)]
		[XmlElement(Order = 28)]
		public DateTime strClock
		{
			get
			{
				return _strClock;
			}
			set
			{
				OnstrClockChanging(value);
				_strClock = value;
				OnstrClockChanged();
				RaisePropertyChanged("strClock");
			}
		}
		protected virtual void OnstrClockChanging(DateTime value) { }
		protected virtual void OnstrClockChanged() { }
		#endregion

		#region strShotClock

		private string _strShotClock = string.Empty;
		[DataMember(Order = 29)]
		[XmlElement(Order = 29)]
		public string strShotClock
		{
			get
			{
				return _strShotClock;
			}
			set
			{
				OnstrShotClockChanging(value);
				_strShotClock = value;
				OnstrShotClockChanged();
				RaisePropertyChanged("strShotClock");
			}
		}
		protected virtual void OnstrShotClockChanging(string value) { }
		protected virtual void OnstrShotClockChanged() { }
		#endregion

		#region iHomeScore

		/// <summary>
		/// Scores are plain ints set independently; nothing here keeps them non-negative.
		/// </summary>
		private int _iHomeScore = 0;
		[DataMember(Order = 30)]
		[XmlElement(Order = 30)]
		public int iHomeScore
		{
			get
			{
				return _iHomeScore;
			}
			set
			{
				OniHomeScoreChanging(value);
				_iHomeScore = value;
				OniHomeScoreChanged();
				RaisePropertyChanged("iHomeScore");
			}
		}
		protected virtual void OniHomeScoreChanging(int value) { }
		protected virtual void OniHomeScoreChanged() { }
		#endregion

		#region iAwayScore

		private int _iAwayScore = 0;
		[DataMember(Order = 31)]
		[XmlElement(Order = 31)]
		public int iAwayScore
		{
			get
			{
				return _iAwayScore;
			}
			set
			{
				OniAwayScoreChanging(value);
				_iAwayScore = value;
				OniAwayScoreChanged();
				RaisePropertyChanged("iAwayScore");
			}
		}
		protected virtual void OniAwayScoreChanging(int value) { }
		protected virtual void OniAwayScoreChanged() { }
		#endregion

		#region iPosX

		/// <summary>
		/// iPosX and iPosY are independent ints starting at 0 with no bounds checking.
		/// </summary>
		private int _iPosX = 0;
		[DataMember(Order = 32)]
		[XmlElement(Order = 32)]
		public int iPosX
		{
			get
			{
				return _iPosX;
			}
			set
			{
				OniPosXChanging(value);
				_iPosX = value;
				OniPosXChanged();
				RaisePropertyChanged("iPosX");
			}
		}
		protected virtual void OniPosXChanging(int value) { }
		protected virtual void OniPosXChanged() { }
		#endregion

		#region iPosY

		private int _iPosY = 0;
		[DataMember(Order = 33)]
		[XmlElement(Order = 33)]
		public int iPosY
		{
			get
			{
				return _iPosY;
			}
			set
			{
				OniPosYChanging(value);
				_iPosY = value;
				OniPosYChanged();
				RaisePropertyChanged("iPosY");
			}
		}
		protected virtual void OniPosYChanging(int value) { }
		protected virtual void OniPosYChanged() { }
		#endregion

		#region strPlayerLName

		private string _strPlayerLName = string.Empty;
		[DataMember(Order = 34)]
		[XmlElement(Order = 34)]
		public string strPlayerLName
		{
			get
			{
				return _strPlayerLName;
			}
			set
			{
				OnstrPlayerLNameChanging(value);
				_strPlayerLName = value;
				OnstrPlayerLNameChanged();
				RaisePropertyChanged("strPlayerLName");
			}
		}
		protected virtual void OnstrPlayerLNameChanging(string value) { }
		protected virtual void OnstrPlayerLNameChanged() { }
		#endregion

		#region strPlayerFName

		private string _strPlayerFName = string.Empty;
		[DataMember(Order = 35)]
		[XmlElement(Order = 35)]
		public string strPlayerFName
		{
			get
			{
				return _strPlayerFName;
			}
			set
			{
				OnstrPlayerFNameChanging(value);
				_strPlayerFName = value;
				OnstrPlayerFNameChanged();
				RaisePropertyChanged("strPlayerFName");
			}
		}
		protected virtual void OnstrPlayerFNameChanging(string value) { }
		protected virtual void OnstrPlayerFNameChanged() { }
		#endregion

		#region iPlayerNumber

		/// <summary>
		/// iPlayerNumber starts at 0 and is stored without bounds; strPlayerFName and
		/// strPlayerLName above are independent strings.
		/// </summary>
		private int _iPlayerNumber = 0;
		[DataMember(Order = 36)]
		[XmlElement(Order = 36)]
		public int iPlayerNumber
		{
			get
			{
				return _iPlayerNumber;
			}
			set
			{
				OniPlayerNumberChanging(value);
				_iPlayerNumber = value;
				OniPlayerNumberChanged();
				RaisePropertyChanged("iPlayerNumber");
			}
		}
		protected virtual void OniPlayerNumberChanging(int value) { }
		protected virtual void OniPlayerNumberChanged() { }
		#endregion

		#region bEnabled

		/// <summary>
		/// Has no initializer, so a new instance starts with bEnabled false. This flag is separate
		/// from IsEnabled below, and Copy transfers both.
		/// </summary>
		private bool _bEnabled;
		[DataMember(Order = 37)]
		[XmlElement(Order = 37)]
		public bool bEnabled
		{
			get
			{
				return _bEnabled;
			}
			set
			{
				OnbEnabledChanging(value);
				_bEnabled = value;
				OnbEnabledChanged();
				RaisePropertyChanged("bEnabled");
			}
		}
		protected virtual void OnbEnabledChanging(bool value) { }
		protected virtual void OnbEnabledChanged() { }
		#endregion

		#region PbPData

		/// <summary>
		/// Initialized to an empty collection so a new instance can be enumerated and added to
		/// straight away; Clone adds into the new object's collection and relies on it existing.
		/// </summary>
		private ObservableCollection<tblPlayByPlay> _PbPData = new ObservableCollection<tblPlayByPlay>();
		[DataMember(Order = 38)]
		[XmlArray(Order = 38)]
		public ObservableCollection<tblPlayByPlay> PbPData
		{
			get
			{
				return _PbPData;
			}
			// Replacing the collection also raises strGameClock, because that property is derived
			// from the first entry. Adding, removing or reordering entries in the existing
			// collection raises only events on that collection itself. Null is accepted:
			// strGameClock then reports NA and Clone's loop throws NullReferenceException.
			set
			{
				_PbPData = value;
				OnPbPDataChanged();
				RaisePropertyChanged("PbPData");
				RaisePropertyChanged("strGameClock");
			}
		}
		protected virtual void OnPbPDataChanged() { }
		#endregion

		#region IsEnabled

		/// <summary>
		/// Separate from bEnabled; Clone sets it true on the result when any cloned play-by-play
		/// entry has bEnabled set, and never clears it.
		/// </summary>
		private bool _IsEnabled = false;
		[DataMember(Order = 39)]
		[XmlElement(Order = 39)]
		public bool IsEnabled
		{
			get
			{
				return _IsEnabled;
			}
			set
			{
				_IsEnabled = value;
				OnIsEnabledChanged();
				RaisePropertyChanged("IsEnabled");
			}
		}
		protected virtual void OnIsEnabledChanged() { }
		#endregion

		#region strGameClock
		/// <summary>
		/// Derived on every read from PbPData rather than stored, so it is excluded from both
		/// serializers.
		/// </summary>
		[XmlIgnore()]
		[IgnoreDataMember()]
		public string strGameClock
		{
			get
			{
				if (PbPData == null)
					return "NA";

				// Only the first entry counts. With entries whose strGameClock values are A then
				// B, this returns A. An empty collection gives NA, as does a null one.
				tblPlayByPlay pbp = PbPData.FirstOrDefault();

				if (pbp == null)
					return "NA";

				return pbp.strGameClock;
			}
			// Assignments are accepted and discarded, so setting this property never changes what
			// the getter returns.
			set { }
		} 
		#endregion

		#region strUrl
		/// <summary>
		/// Has no initializer, so strUrl starts null while every other string field here starts
		/// empty.
		/// </summary>
		private string _strUrl;
        [DataMember(Order = 40)]
        [XmlElement(Order = 40)]
        public string strUrl
        {
            // strUrl and iEncodingVersion have no Changing or Changed hooks; their setters only
            // store and notify.
            get => _strUrl;
            set
            {
                _strUrl = value;
                RaisePropertyChanged("strUrl");
            }
        } 
        #endregion

        #region iEncodingVersion
        /// <summary>
        /// Starts at 0, unlike iEncodingSystemID, which starts at 1.
        /// </summary>
        private Byte _iEncodingVersion = 0;
        [DataMember(Order = 41)]
        [XmlElement(Order = 41)]
        public Byte iEncodingVersion
        {
            get => _iEncodingVersion;
            set
            {
                _iEncodingVersion = value;
                RaisePropertyChanged("iEncodingVersion");
            }
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Creates a fresh T through its parameterless constructor and lets Copy fill the base and
        /// scalar values. It then clones each PbPData entry with tblPlayByPlay.Clone and adds the
        /// result to the new object's own collection rather than the source's. IsEnabled ends as
        /// the source's IsEnabled, or true if any cloned entry has bEnabled. For example, a source
        /// with IsEnabled false and entries flagged false then true yields a clone with IsEnabled
        /// true. Returns T, so a caller asking for a subtype gets that type back.
        /// </summary>
        public T Clone<T>() where T : tblPossessions, new()
        {

            //Clone Main
            T retVal = Copy(new T());

            //Clone Sub Collection
            foreach (tblPlayByPlay _tmpData in PbPData)
            {
                //Clone Item
                var _newData = _tmpData.Clone<tblPlayByPlay>();

                //An enabled item makes the possession enabled
                if (_newData.bEnabled)
                    retVal.IsEnabled = true;

                // Entries keep their source order, so strGameClock on the clone reads the clone of
                // the source's first entry.
                retVal.PbPData.Add(_newData);

            }

            // Each addition raises only the collection's own events, not the PbPData or
            // strGameClock notifications on the clone.
            return retVal;
        }

        /// <summary>
        /// Assigns each stored value through the target's setters, so the target's Changing and
        /// Changed hooks and PropertyChanged run for every one that has them. Returns the same
        /// object it was given, which lets Clone chain it onto new T().
        /// </summary>
        public T Copy<T>(T clone) where T : tblPossessions
        {
            // Runs first so the base type's values are in place before this type's are written.
            // iPIAwareAssetID, strClipHyperMedia and strSlowMotionOptions are not declared in this
            // class but are assigned below after this call, so the target ends with this object's
            // values for them.
            base.Copy(clone);

            clone.iGameID = this.iGameID;
            clone.iEncodingSystemID = this.iEncodingSystemID;
            clone.strHomeName = this.strHomeName;
            clone.strHomeShort = this.strHomeShort;
            clone.strHomeAbbr = this.strHomeAbbr;
            clone.strAwayName = this.strAwayName;
            clone.strAwayShort = this.strAwayShort;
            clone.strAwayAbbr = this.strAwayAbbr;
            clone.strPlayString = this.strPlayString;
            clone.arrPlayString = this.arrPlayString;
            // Reads the backing field instead of the getter; the getter returns that field
            // unchanged, so the result is the same.
            clone.dtGameDate = this._dtGameDate;
            clone.strGameName = this.strGameName;
            clone.strAbbrGameName = this.strAbbrGameName;
            clone.dtClipAdded = this.dtClipAdded;
            clone.dtClipLastUpdated = this.dtClipLastUpdated;
            clone.iEncoderSegmentNo = this.iEncoderSegmentNo;
            clone.iSegmentEventID = this.iSegmentEventID;
            clone.iSegmentEventNo = this.iSegmentEventNo;
            clone.iPIAwareAssetID = this.iPIAwareAssetID;
            clone.iPIIAwareAssetID = this.iPIIAwareAssetID;
            clone.iPSmoothAwareAssetID = this.iPSmoothAwareAssetID;
            clone.iPTSAssetID = this.iPTSAssetID;
            clone.bHomeEvent = this.bHomeEvent;
            clone.iTeamIDA = this.iTeamIDA;
            clone.iTeamIDB = this.iTeamIDB;
            clone.iSeasonTagID = this.iSeasonTagID;
            clone.iLeagueID = this.iLeagueID;
            clone.iGameQuarter = this.iGameQuarter;
            clone.strClock = this.strClock;
            clone.strShotClock = this.strShotClock;
            clone.iHomeScore = this.iHomeScore;
            clone.iAwayScore = this.iAwayScore;
            clone.iPosX = this.iPosX;
            clone.iPosY = this.iPosY;
            clone.strPlayerFName = this.strPlayerFName;
            clone.strPlayerLName = this.strPlayerLName;
            clone.iPlayerNumber = this.iPlayerNumber;
            // Both flags are copied here; Clone may later raise the target's IsEnabled to true but
            // never lowers it.
            clone.bEnabled = this.bEnabled;
            clone.IsEnabled = this.IsEnabled;
            clone.strClipHyperMedia = this.strClipHyperMedia;
            clone.strSlowMotionOptions = this.strSlowMotionOptions;
            clone.strUrl = this.strUrl;
            // No PbPData or strGameClock assignment follows. The target keeps whatever collection
            // it already had, which for a fresh object from Clone is empty.
            clone.iEncodingVersion = this.iEncodingVersion;

            return clone;
        }
        #endregion

    }
}
