/*
 * Represents one clip edit as a data contract record whose identifiers and times are carried as
 * strings, and converts whole collections of edits to and from XML with the data contract
 * serializer. Most serialized property setters call a virtual Changing hook with the new value,
 * store it, call a Changed hook, and for some properties raise PropertyChanged. The trim strings
 * are parsed into double mirrors. The trim, start and end setters all feed UpdateDuration, which
 * keeps iDuration in step. Copy and Clone transfer every serialized field plus cloned tags, and
 * Serialize uses Clone to turn tblPossessions items into plain edits before writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Pelberia.Client.Editor.Api.Data
{


    /// <summary>
    /// Most string fields start at "0" or empty, which the numeric getters and UpdateDuration read
    /// as zero. Sync state and a base Copy come from SynergySyncable.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class tblClipEdits : SynergySyncable, System.ComponentModel.INotifyPropertyChanged,
        ISynergyCloneable<tblClipEdits>
    {
        private string _iPossessionEventID = "0";


        [System.Runtime.Serialization.DataMemberAttribute(Name = "iPossessionEventID", Order = 1)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iPossessionEventID", Order = 1)]
        public string iPossessionEventID
        {
            get { return _iPossessionEventID; }
            set
            {
                // The Changing hook receives the incoming value while the field still holds the
                // old one, so a subclass can compare the two. This identifier raises no
                // PropertyChanged.
                OniPossessionEventIDChanging(value);
                _iPossessionEventID = value;
                OniPossessionEventIDChanged();
            }
        }

        /// <summary>
        /// Empty virtual hooks that a subclass overrides to react before and after the field
        /// changes.
        /// </summary>
        protected virtual void OniPossessionEventIDChanging(string value)
        {
        }

        protected virtual void OniPossessionEventIDChanged()
        {
        }

        private string _iEditID = "0";

        [System.Runtime.Serialization.DataMemberAttribute(Name = "iEditID", Order = 2)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iEditID", Order = 2)]
        public string iEditID
        {
            get { return _iEditID; }
            set
            {
                OniEditIDChanging(value);
                _iEditID = value;
                OniEditIDChanged();
            }
        }

        protected virtual void OniEditIDChanging(string value)
        {
        }

        protected virtual void OniEditIDChanged()
        {
        }

        private string _strClipTitle = string.Empty;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "strClipTitle", Order = 3)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "strClipTitle", Order = 3)]
        public string strClipTitle
        {
            get { return _strClipTitle; }
            set
            {
                OnstrClipTitleChanging(value);
                _strClipTitle = value;
                OnstrClipTitleChanged();
                // The notification comes after the Changed hook, so listeners already see the
                // stored value.
                RaisePropertyChanged("strClipTitle");
            }
        }

        protected virtual void OnstrClipTitleChanging(string value)
        {
        }

        protected virtual void OnstrClipTitleChanged()
        {
        }

        private string _strClipEditComments = string.Empty;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "strClipEditComments", Order = 4)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "strClipEditComments", Order = 4)]
        public string strClipEditComments
        {
            get { return _strClipEditComments; }
            set
            {
                OnstrClipEditCommentsChanging(value);
                _strClipEditComments = value;
                OnstrClipEditCommentsChanged();
                RaisePropertyChanged("strClipEditComments");
            }
        }

        protected virtual void OnstrClipEditCommentsChanging(string value)
        {
        }

        protected virtual void OnstrClipEditCommentsChanged()
        {
        }

        /// <summary>
        /// The string form is the one that gets serialized. The double beside it is derived from
        /// the string and excluded from both serializers.
        /// </summary>
        private string _iTrimInTime = "0";
        private double _TrimInTime = 0;


        [System.Runtime.Serialization.DataMemberAttribute(Name = "iTrimInTime", Order = 5)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iTrimInTime", Order = 5)]
        public string iTrimInTime
        {
            get { return _iTrimInTime; }
            set
            {
                OniTrimInTimeChanging(value);
                _iTrimInTime = value;
                OniTrimInTimeChanged();
                RaisePropertyChanged("iTrimInTime");
                // The value must parse as a double under the invariant culture. If it does not, this
                // throws after the string has already been stored and announced.
                TrimInTime = double.Parse(_iTrimInTime, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Setting the double directly leaves iTrimInTime untouched, so the two forms can differ
        /// until the string is assigned again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public double TrimInTime
        {
            get => _TrimInTime;
            set
            {
                _TrimInTime = value;
                RaisePropertyChanged("TrimInTime");
                // Each trim change recomputes iDuration. For example, TrimInTime 2.5 and
                // TrimOutTime 10.9 give (int)8.4, which is 8.
                UpdateDuration();
            }
        }

        protected virtual void OniTrimInTimeChanging(string value)
        {
        }

        protected virtual void OniTrimInTimeChanged()
        {
        }

        private string _iTrimOutTime = "0";
        private double _TrimOutTime = 0;


        [System.Runtime.Serialization.DataMemberAttribute(Name = "iTrimOutTime", Order = 6)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iTrimOutTime", Order = 6)]
        public string iTrimOutTime
        {
            get { return _iTrimOutTime; }
            set
            {
                OniTrimOutTimeChanging(value);
                _iTrimOutTime = value;
                OniTrimOutTimeChanged();
                RaisePropertyChanged("iTrimOutTime");
                // Parsing uses the invariant culture, so "12.5" becomes 12.5 whatever the
                // machine's decimal separator is. The double setter then announces TrimOutTime and
                // recomputes the duration.
                TrimOutTime = double.Parse(_iTrimOutTime, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public double TrimOutTime
        {
            get => _TrimOutTime;
            set
            {
                _TrimOutTime = value;
                RaisePropertyChanged("TrimOutTime");
                UpdateDuration();
            }
        }

        protected virtual void OniTrimOutTimeChanging(string value)
        {
        }

        protected virtual void OniTrimOutTimeChanged()
        {
        }

        private string _iClipEditID = "0";

        [System.Runtime.Serialization.DataMemberAttribute(Name = "iClipEditID", Order = 7)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iClipEditID", Order = 7)]
        public string iClipEditID
        {
            get { return _iClipEditID; }
            set
            {
                OniClipEditIDChanging(value);
                _iClipEditID = value;
                OniClipEditIDChanged();
            }
        }

        protected virtual void OniClipEditIDChanging(string value)
        {
        }

        protected virtual void OniClipEditIDChanged()
        {
        }

        private string _iLocalClipEditID = "0";

        [System.Runtime.Serialization.DataMemberAttribute(Name = "iLocalClipEditID", Order = 8)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iLocalClipEditID", Order = 8)]
        public string iLocalClipEditID
        {
            get { return _iLocalClipEditID; }
            set
            {
                OniLocalClipEditIDChanging(value);
                _iLocalClipEditID = value;
                OniLocalClipEditIDChanged();
            }
        }

        protected virtual void OniLocalClipEditIDChanging(string value)
        {
        }

        protected virtual void OniLocalClipEditIDChanged()
        {
        }

        private ushort _iEditType = 0;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 9)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
        public ushort iEditType
        {
            get { return _iEditType; }
            set
            {
                // This setter calls the OniLocalClipChanging and OniLocalClipChanged hooks with
                // the ushort value.
                OniLocalClipChanging(value);
                _iEditType = value;
                OniLocalClipChanged();
                RaisePropertyChanged("iEditType");
            }
        }

        protected virtual void OniLocalClipChanging(ushort value)
        {
        }

        protected virtual void OniLocalClipChanged()
        {
        }

        private string _iStartTime = "0";

        [System.Runtime.Serialization.DataMemberAttribute(Order = 10)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 10)]
        public string iStartTime
        {
            get { return _iStartTime; }
            set
            {
                OniStartTimeChanging(value);
                _iStartTime = value;
                OniStartTimeChanged();
                RaisePropertyChanged("iStartTime");
                // The start time has no double mirror; UpdateDuration reads it back through
                // iNumericStartTime.
                UpdateDuration();
            }
        }

        protected virtual void OniStartTimeChanging(string value)
        {
        }

        protected virtual void OniStartTimeChanged()
        {
        }

        private string _iEndTime = "0";

        [System.Runtime.Serialization.DataMemberAttribute(Order = 11)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 11)]
        public string iEndTime
        {
            get { return _iEndTime; }
            set
            {
                OniEndTimeChanging(value);
                _iEndTime = value;
                OniEndTimeChanged();
                RaisePropertyChanged("iEndTime");
                UpdateDuration();
            }
        }

        protected virtual void OniEndTimeChanging(string value)
        {
        }

        protected virtual void OniEndTimeChanged()
        {
        }

        /// <summary>
        /// This field has no initializer, so it stays null until something assigns it.
        /// </summary>
        private string _iImageAssetID;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 12)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 12)]
        public string iImageAssetID
        {
            get { return _iImageAssetID; }
            set
            {
                OniImageAssetIDChanging(value);
                _iImageAssetID = value;
                OniImageAssetIDChanged();
            }
        }

        protected virtual void OniImageAssetIDChanging(string value)
        {
        }

        protected virtual void OniImageAssetIDChanged()
        {
        }

        private long _iLocalImageAssetID = 0;

        [System.Runtime.Serialization.DataMemberAttribute(Name = "iLocalImageAssetID", Order = 13)]
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "iLocalImageAssetID", Order = 13)]
        public long iLocalImageAssetID
        {
            get { return _iLocalImageAssetID; }
            set
            {
                OniLocalImageAssetIDChanging(value);
                _iLocalImageAssetID = value;
                OniLocalImageAssetIDChanged();
            }
        }

        protected virtual void OniLocalImageAssetIDChanging(long value)
        {
        }

        protected virtual void OniLocalImageAssetIDChanged()
        {
        }

        private string _strImgType = string.Empty;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 14)]
        public string strImgType
        {
            get { return _strImgType; }
            set
            {
                OnstrImgTypeChanging(value);
                _strImgType = value;
                OnstrImgTypeChanged();
            }
        }

        protected virtual void OnstrImgTypeChanging(string value)
        {
        }

        protected virtual void OnstrImgTypeChanged()
        {
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both the string setters and the double mirrors use this; when nobody has subscribed it
        /// does nothing.
        /// </summary>
        protected virtual void RaisePropertyChanged(string property)
        {
            if ((PropertyChanged != null))
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }


        private string _iPIAwareAssetID = "0";


        [System.Runtime.Serialization.DataMemberAttribute(Order = 15)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 15)]
        public string iPIAwareAssetID
        {
            get { return _iPIAwareAssetID; }
            set
            {
                OniPIAwareAssetIDChanging(value);
                _iPIAwareAssetID = value;
                OniPIAwareAssetIDChanged();
            }
        }

        protected virtual void OniPIAwareAssetIDChanging(string value)
        {
        }

        protected virtual void OniPIAwareAssetIDChanged()
        {
        }


        private string _iLocalPIAwareAssetID = "0";


        [System.Runtime.Serialization.DataMemberAttribute(Order = 16)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 16)]
        public string iLocalPIAwareAssetID
        {
            get { return _iLocalPIAwareAssetID; }
            set
            {
                OniLocalPIAwareAssetIDChanging(value);
                _iLocalPIAwareAssetID = value;
                OniLocalPIAwareAssetIDChanged();
            }
        }

        protected virtual void OniLocalPIAwareAssetIDChanging(string value)
        {
        }

        protected virtual void OniLocalPIAwareAssetIDChanged()
        {
        }

        private int _iOrderNo = 0;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 17)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 17)]
        public int iOrderNo
        {
            get { return _iOrderNo; }
            set
            {
                OniOrderNoChanging(value);
                _iOrderNo = value;
                OniOrderNoChanged();
                RaisePropertyChanged("iOrderNo");
            }
        }

        protected virtual void OniOrderNoChanging(int value)
        {
        }

        protected virtual void OniOrderNoChanged()
        {
        }

        private int _iProfile = 0;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 18)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 18)]
        public int iProfile
        {
            get { return _iProfile; }
            set
            {
                OniProfileChanging(value);
                _iProfile = value;
                OniProfileChanged();
                RaisePropertyChanged("iProfile");
            }
        }

        protected virtual void OniProfileChanging(int value)
        {
        }

        protected virtual void OniProfileChanged()
        {
        }

        /// <summary>
        /// Initialized so that new instances, including Clone targets, start with an empty tag
        /// collection for Copy to append to.
        /// </summary>
        private ItemChangedObservable<SynergyTag> _synergyTags = new ItemChangedObservable<SynergyTag>();
        /// <summary>
        /// Kept only in memory: neither serializer writes it, and Copy does not transfer it.
        /// </summary>
        private IEnumerable<SynergyTag> _perstTags = null;

        private string _strClipHyperMedia = string.Empty;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 19)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 19)]
        public string strClipHyperMedia
        {
            get { return _strClipHyperMedia; }
            set
            {
                OnstrClipHyperMediaChanging(value);
                _strClipHyperMedia = value;
                OnstrClipHyperMediaChanged();
                RaisePropertyChanged("strClipHyperMedia");
            }
        }

        /// <summary>
        /// Replacing the whole collection announces both SynergyTags and strTagNames, because the
        /// joined names derive from it. strTagNames lists the titles of tags not in the Deleted
        /// sync state, e.g. "Goal, Assist" when a third tag is Deleted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 20)]
        [System.Xml.Serialization.XmlArrayAttribute(Order = 20)]
        public ItemChangedObservable<SynergyTag> SynergyTags
        {
            get { return _synergyTags; }
            set
            {
                _synergyTags = value;
                RaisePropertyChanged(nameof(SynergyTags));
                RaisePropertyChanged(nameof(strTagNames));
            }
        }

        private bool _bTextOverlay = false;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 21)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 21)]
        public bool bTextOverlay
        {
            get { return _bTextOverlay; }
            set
            {
                // This flag has no hooks and raises no notification; strSlowMotionOptions below
                // behaves the same way.
                _bTextOverlay = value;
            }
        }

        private string _strSlowMotionOptions;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 22)]
        [System.Xml.Serialization.XmlElementAttribute(Order = 22)]
        public string strSlowMotionOptions
        {
            get { return _strSlowMotionOptions; }
            set
            {
                _strSlowMotionOptions = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public IEnumerable<SynergyTag> PerstTags
        {
            get => _perstTags;
            set => _perstTags = value;
        }

        /// <summary>
        /// Strings the tag names.
        /// </summary>
        /// <value>The string tag names.</value>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string strTagNames =>
            string.Join(", ", SynergyTags.Where(x => x.SyncState != (int)SynergySyncState.Deleted)
                .Select(t => t.Title).ToArray());

        protected virtual void OnstrClipHyperMediaChanging(string value)
        {
        }

        protected virtual void OnstrClipHyperMediaChanged()
        {
        }

        /// <summary>
        /// Reads iStartTime as a whole number. Anything int.TryParse rejects, such as "12.5", an
        /// empty string or null, yields 0.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public int iNumericStartTime
        {
            get
            {
                int iTime = 0;
                int.TryParse(iStartTime, out iTime);
                return iTime;
            }
        }

        /// <summary>
        /// Same rule for iEndTime: a value that is not a whole number reads as 0.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public int iNumericEndTime
        {
            get
            {
                int iTime = 0;
                int.TryParse(iEndTime, out iTime);
                return iTime;
            }
        }

        /// <summary>
        /// Creates clip edits from a serialized collection
        /// </summary>
        /// <returns>System.Collections.ObjectModel.Collection&lt;tblClipEdits&gt;.</returns>
        public static Collection<tblClipEdits> Deserialize(string xml)
        {
            // Unlike EditorResult.Deserialize there is no catch here. Malformed XML, or a root
            // other than ArrayOfTblClipEdits in the tempuri namespace, throws to the caller.
            Collection<tblClipEdits> tblClipEdit = null;
            using (StringReader strreader = new StringReader(xml))
            using (var xmlreader = System.Xml.XmlReader.Create(strreader, 
                    new System.Xml.XmlReaderSettings {
                        CheckCharacters = true,
                        IgnoreComments = true,
                        IgnoreProcessingInstructions = true,
                        IgnoreWhitespace = true
                    }))
            {
                var serializer = 
            new System.Runtime.Serialization.DataContractSerializer(typeof(Collection<tblClipEdits>), "ArrayOfTblClipEdits", "http://tempuri.org/");
                // The data contract serializer fills members through their setters in Order
                // sequence, so trim strings are parsed and UpdateDuration runs while items are
                // read. It does not run constructors or field initializers, so members absent from
                // the XML keep their type defaults.
                tblClipEdit = (Collection<tblClipEdits>)serializer.ReadObject(xmlreader, true);
            }

            return tblClipEdit;
        }

        /// <summary>
        /// Serializes a collection of clip edits to XML
        /// </summary>
        /// <param name="tblClipEdits">clip edits to serialize</param>
        /// <returns>string</returns>
        public static string Serialize<T>(Collection<T> tblClipEdits) where T : tblClipEdits
        {
            // Builds a new list, leaving the caller's collection unchanged, with tblPossessions
            // entries replaced by plain clones.
            Collection<tblClipEdits> newTbl = RemoveTblPossesionData(tblClipEdits);
            string xml;
            // The serializer is declared for Collection<tblClipEdits>, which is why items are
            // first converted to that element type.
            System.Runtime.Serialization.DataContractSerializer serializer =
                     new System.Runtime.Serialization.DataContractSerializer(typeof(Collection<tblClipEdits>), "ArrayOfTblClipEdits", "http://tempuri.org/");
            // The writer omits the XML declaration and indentation, giving a single-line fragment
            // whose root is ArrayOfTblClipEdits.
            using (StringWriter stringwriter = new StringWriter())
            using (var xmlWriter = System.Xml.XmlWriter.Create(stringwriter,
                new System.Xml.XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                    Indent = false,
                    CheckCharacters = true
                }))
            {
                serializer.WriteObject(xmlWriter, newTbl);
                // Flushing pushes buffered output into the StringWriter before its text is read;
                // without it the string can be incomplete.
                xmlWriter.Flush();
                xml = stringwriter.ToString();
            }
            return xml;
        }

        private static Collection<tblClipEdits> RemoveTblPossesionData<T>(Collection<T> tblClipEdits)
            where T : tblClipEdits
        {
            Collection<tblClipEdits> newTbl = new Collection<tblClipEdits>();
            foreach (T edit in tblClipEdits)
            {
                tblClipEdits tbl = edit;
                // This checks the runtime type. A tblPossessions item becomes a new tblClipEdits
                // holding only the fields Copy transfers. Any other item is added as the same
                // reference, not as a copy.
                if (tbl is tblPossessions)
                {
                    tblClipEdits newTblClip = tbl.Clone<tblClipEdits>();
                    newTbl.Add(newTblClip);
                }
                else
                {
                    newTbl.Add(tbl);
                }
            }

            return newTbl;
        }

        /// <summary>
        /// The new modifier hides the base Clone, so a call made through a SynergySyncable
        /// reference reaches the base version instead. Here new T() runs the field initializers,
        /// giving Copy an empty tag collection to fill.
        /// </summary>
        public new T Clone<T>() where T : tblClipEdits, new()
        {
            return Copy<T>(new T());
        }

        public new T Copy<T>(T clone) where T : tblClipEdits
        {
            // Base-class state is copied first. The assignments that follow go through the clone's
            // setters, so its hooks and PropertyChanged fire, and its trim doubles and iDuration
            // are recomputed from the copied strings.
            base.Copy(clone);
            clone.iPossessionEventID = iPossessionEventID;
            clone.iEditID = iEditID;
            clone.strClipTitle = strClipTitle;
            clone.strClipEditComments = strClipEditComments;
            clone.iTrimInTime = iTrimInTime;
            clone.iTrimOutTime = iTrimOutTime;
            clone.iClipEditID = iClipEditID;
            clone.iLocalClipEditID = iLocalClipEditID;
            clone.iEditType = iEditType;
            clone.iStartTime = iStartTime;
            clone.iEndTime = iEndTime;
            clone.iImageAssetID = iImageAssetID;
            clone.iLocalImageAssetID = iLocalImageAssetID;
            clone.strImgType = strImgType;
            clone.iPIAwareAssetID = iPIAwareAssetID;
            clone.iLocalPIAwareAssetID = iLocalPIAwareAssetID;
            clone.iOrderNo = iOrderNo;
            clone.iProfile = iProfile;
            clone.strClipHyperMedia = strClipHyperMedia;
            clone.bTextOverlay = bTextOverlay;
            clone.strSlowMotionOptions = strSlowMotionOptions;
            // Each tag is cloned with CloneTag and appended. Copying onto an object that already
            // has tags therefore adds to them rather than replacing them.
            foreach (var tag in SynergyTags)
            {
                var newTag = tag.CloneTag();
                clone.SynergyTags.Add(newTag);
            }

            return clone;
        }

        /// <summary>
        /// This value is derived and never serialized; it changes only through UpdateDuration or
        /// direct assignment.
        /// </summary>
        private int _iDuration = 0;

        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public int iDuration
        {
            get => _iDuration;
            set
            {
                _iDuration = value;
                RaisePropertyChanged(nameof(iDuration));
            }
        }

        /// <summary>
        /// The trims take precedence when either is nonzero: the duration is TrimOutTime minus
        /// TrimInTime, truncated to int. When both trims are zero, the numeric start and end times
        /// are used instead, e.g. start "100" and end "250" give 150. A negative result, such as an
        /// end before the start, is clamped to 0.
        /// </summary>
        protected virtual void UpdateDuration()
        {
            int iTime = 0;
            if (TrimInTime.Equals(0) && TrimOutTime.Equals(0))
            {
                // When both numeric times are zero, for instance because neither parses, iTime
                // stays 0 and the duration becomes 0.
                if( iNumericStartTime != 0 || iNumericEndTime != 0 )
                    iTime = iNumericEndTime - iNumericStartTime;
                
                iDuration = iTime < 0 ? 0 : iTime;
            }
            else
            {
                iTime = (int) (TrimOutTime - TrimInTime);
                iDuration = iTime < 0 ? 0 : iTime;
            }
        }
    }
}
