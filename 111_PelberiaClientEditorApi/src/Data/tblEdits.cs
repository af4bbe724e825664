/*
 * Holds one tblEdits record as a data contract that can be serialized, watched for changes and
 * copied. Each property setter runs its hooks in a fixed order: the Changing hook, then the field
 * write, then the Changed hook, then for most properties a PropertyChanged event. The static
 * Deserialize turns an XML string into a collection of these records. Clone and Copy pass values
 * from one instance to another through the public setters, so the target's hooks and events fire
 * as it is filled.
 */
namespace Pelberia.Client.Editor.Api.Data
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.Xml;
    using System.IO;
    using LanvaLix;

    [DataContract(Namespace = "http://tempuri.org/")]
    [Serializable]
    public class tblEdits : SynergySyncable, INotifyPropertyChanged, ISynergyCloneable<tblEdits>
    {
        #region Properties
        /// <summary>
        /// Starts as the string "0", not null. iEditID, iEditType and iLocalEditID are the three
        /// properties whose setters raise no PropertyChanged, so bindings do not see changes to
        /// them. DataContractSerializer does not run field initializers, so if the XML lacks an
        /// element, the deserialized field keeps its CLR default (null here, 0 for numbers) instead
        /// of the value shown.
        /// </summary>
        private string _iEditID = "0";

        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public string iEditID
        {
            get { return _iEditID; }
            set
            {
                // The field is written only after this call, so an override can compare the stored
                // old value with the incoming one.
                OniEditIDChanging(value);
                _iEditID = value;
                OniEditIDChanged();
            }
        }
        protected virtual void OniEditIDChanging(string value) { }
        protected virtual void OniEditIDChanged() { }

        private ushort _iEditType = 0;

        [DataMember(Order = 2)]
        [XmlElement(Order = 2)]
        public ushort iEditType
        {
            get { return _iEditType; }
            set
            {
                OniEditTypeChanging(value);
                _iEditType = value;
                OniEditTypeChanged();
            }
        }
        protected virtual void OniEditTypeChanging(ushort value) { }
        protected virtual void OniEditTypeChanged() { }

        /// <summary>
        /// Empty rather than null, so a newly constructed record has a non-null title until a
        /// caller assigns null.
        /// </summary>
        private string _strTitle = string.Empty;

        [DataMember(Order = 3)]
        [XmlElement(Order = 3)]
        public string strTitle
        {
            get { return _strTitle; }
            set
            {
                OnstrTitleChanging(value);
                _strTitle = value;
                OnstrTitleChanged();
                // The event is raised last, so handlers read the value that is already stored and
                // already seen by the Changed hook.
                RaisePropertyChanged("strTitle");
            }
        }
        protected virtual void OnstrTitleChanging(string value) { }
        protected virtual void OnstrTitleChanged() { }

        private string _strCreator = string.Empty;

        [DataMember(Order = 4)]
        [XmlElement(Order = 4)]
        public string strCreator
        {
            get { return _strCreator; }
            set
            {
                OnstrCreatorChanging(value);
                _strCreator = value;
                OnstrCreatorChanged();
                RaisePropertyChanged("strCreator");
            }
        }
        protected virtual void OnstrCreatorChanging(string value) { }
        protected virtual void OnstrCreatorChanged() { }

        /// <summary>
        /// With no initializer this holds default(DateTime) until it is set or deserialized.
        /// </summary>
        private DateTime _dtCreated;

        [DataMember(Order = 5)]
        [XmlElement(Order = 5)]
        public DateTime dtCreated
        {
            get { return _dtCreated; }
            set
            {
                OndtCreatedChanging(value);
                _dtCreated = value;
                OndtCreatedChanged();
                RaisePropertyChanged("dtCreated");
            }
        }
        protected virtual void OndtCreatedChanging(DateTime value) { }
        protected virtual void OndtCreatedChanged() { }

        private DateTime _dtModified;

        [DataMember(Order = 6)]
        [XmlElement(Order = 6)]
        public DateTime dtModified
        {
            get { return _dtModified; }
            set
            {
                OndtModifiedChanging(value);
                _dtModified = value;
                OndtModifiedChanged();
                RaisePropertyChanged("dtModified");
            }
        }
        protected virtual void OndtModifiedChanging(DateTime value) { }
        protected virtual void OndtModifiedChanged() { }

        private int _iClipCount = 0;

        [DataMember(Order = 7)]
        [XmlElement(Order = 7)]
        public int iClipCount
        {
            get { return _iClipCount; }
            set
            {
                OniClipCountChanging(value);
                _iClipCount = value;
                OniClipCountChanged();
                RaisePropertyChanged("iClipCount");
            }
        }
        protected virtual void OniClipCountChanging(int value) { }
        protected virtual void OniClipCountChanged() { }

        private int _iOrderNo = 0;

        [DataMember(Order = 8)]
        [XmlElement(Order = 8)]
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
        protected virtual void OniOrderNoChanging(int value) { }
        protected virtual void OniOrderNoChanged() { }

        /// <summary>
        /// Still part of the contract at Order 9 and still copied by Copy, so it keeps its place in
        /// the serialized element sequence.
        /// </summary>
        private uint _iCustomerID = 0;

        [DataMember(Order = 9)]
        [XmlElement(Order = 9)]
        [Obsolete("Use UserId instead.")]
        public uint iCustomerID
        {
            get { return _iCustomerID; }
            set
            {
                OniCustomerIDChanging(value);
                _iCustomerID = value;
                OniCustomerIDChanged();
                RaisePropertyChanged("iCustomerID");
            }
        }
        protected virtual void OniCustomerIDChanging(uint value) { }
        protected virtual void OniCustomerIDChanged() { }

        private uint _iPlayerID = 0;

        [DataMember(Order = 10)]
        [XmlElement(Order = 10)]
        public uint iPlayerID
        {
            get { return _iPlayerID; }
            set
            {
                OniPlayerIDChanging(value);
                _iPlayerID = value;
                OniPlayerIDChanged();
                RaisePropertyChanged("iPlayerID");
            }
        }
        protected virtual void OniPlayerIDChanging(uint value) { }
        protected virtual void OniPlayerIDChanged() { }

        /// <summary>
        /// DataContractSerializer writes and expects elements in Order sequence, so this member
        /// sits between iPlayerID (10) and strHyperMedia (12).
        /// </summary>
        [DataMember(Order = 11)]
        [XmlElement(Order = 11)]
        public string iLocalEditID
        {
            get { return _iLocalEditID; }
            set
            {
                OniLocalEditIDChanging(value);
                _iLocalEditID = value;
                OniLocalEditIDChanged();
            }
        }
        protected virtual void OniLocalEditIDChanging(string value) { }
        protected virtual void OniLocalEditIDChanged() { }
        private string _iLocalEditID = null;

        /// <summary>
        /// Null by default, unlike strTitle and strCreator, so consumers must allow a missing value
        /// here.
        /// </summary>
        private string _strHyperMedia = null;

        [DataMember(Order = 12)]
        [XmlElement(Order = 12)]
        public string strHyperMedia
        {
            get { return _strHyperMedia; }
            set
            {
                OnstrHyperMediaChanging(value);
                _strHyperMedia = value;
                OnstrHyperMediaChanged();
                RaisePropertyChanged("strHyperMedia");
            }
        }
        protected virtual void OnstrHyperMediaChanging(string value) { }
        protected virtual void OnstrHyperMediaChanged() { }

        private bool _bPublic = false;

        [DataMember(Order = 13)]
        [XmlElement(Order = 13)]
        public bool bPublic
        {
            get { return _bPublic; }
            set
            {
                OnbPublicChanging(value);
                _bPublic = value;
                OnbPublicChanged();
                RaisePropertyChanged("bPublic");
            }
        }
        protected virtual void OnbPublicChanging(bool value) { }
        protected virtual void OnbPublicChanged() { }

        private bool _bSubscribed = false;

        [DataMember(Order = 14)]
        [XmlElement(Order = 14)]
        public bool bSubscribed
        {
            get { return _bSubscribed; }
            set
            {
                OnbSubscribedChanging(value);
                _bSubscribed = value;
                OnbSubscribedChanged();
                RaisePropertyChanged("bSubscribed");
            }
        }
        protected virtual void OnbSubscribedChanging(bool value) { }
        protected virtual void OnbSubscribedChanged() { }

        private int _iEditOrderNo = 0;

        [DataMember(Order = 15)]
        [XmlElement(Order = 15)]
        public int iEditOrderNo
        {
            get { return _iEditOrderNo; }
            set
            {
                OniEditOrderNoChanging(value);
                _iEditOrderNo = value;
                OniEditOrderNoChanged();
                RaisePropertyChanged("iEditOrderNo");
            }
        }
        protected virtual void OniEditOrderNoChanging(int value) { }
        protected virtual void OniEditOrderNoChanged() { }

        // for serialization
        public tblEdits()
        {
        }

        /// <summary>
        /// This member has no DataMember attribute, so DataContractSerializer neither writes nor
        /// reads it. It survives Copy and Clone but not a round trip through Deserialize.
        /// </summary>
        public string UserId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each notifying setter calls this with its own property name as a literal string, so
        /// renaming a property means updating that string too.
        /// </summary>
        protected virtual void RaisePropertyChanged(string property)
        {
            // With no subscribers the event field is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Parses a whole XML document into a collection of records. A null string makes the
        /// StringReader constructor throw ArgumentNullException. Malformed XML or a wrong root
        /// makes ReadObject throw instead of returning null.
        /// </summary>
        public static Collection<tblEdits> Deserialize(string xml)
        {
            Collection<tblEdits> _ServiceDataContractSerializerObject = null;

            using (StringReader stringReader = new StringReader(xml))
            {
                // Comments, processing instructions and whitespace-only nodes are skipped, so
                // formatted or annotated XML reads the same as compact XML. CheckCharacters
                // rejects characters that are not valid in XML.
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    CheckCharacters = true,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true,
                    IgnoreWhitespace = true
                };

                using (XmlReader reader = XmlReader.Create(stringReader, settings))
                {
                    // The root must be named ArrayOfTblEdits in the tempuri.org namespace. For
                    // example, such a root with two item elements gives a collection of count two.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Collection<tblEdits>), "ArrayOfTblEdits", "http://tempuri.org/");
                    // Passing true makes the serializer check the root name and namespace before
                    // reading, and fail on a mismatch.
                    _ServiceDataContractSerializerObject = (Collection<tblEdits>)serializer.ReadObject(reader, true);
                }
            }

            return _ServiceDataContractSerializerObject;
        }

        /// <summary>
        /// The new() constraint lets a derived type be created here, so its own overridden hooks
        /// run while Copy fills it.
        /// </summary>
        public T Clone<T>() where T : tblEdits, new()
        {
            T result = new T();

            return Copy(result);
        }

        /// <summary>
        /// Copies into an existing instance and returns that same instance. Strings and DateTime
        /// values are assigned directly, so the copy shares no mutable state with the source
        /// through these members.
        /// </summary>
        public T Copy<T>(T clone) where T : tblEdits
        {
            // Base members are copied first. Any handlers or hooks fired by the assignments below
            // then see the base state already in place.
            base.Copy(clone);
            // Each assignment goes through the public setter, so the target raises one event per
            // notifying property. For example, copying a record with iClipCount 3 raises
            // "iClipCount" on the clone after its field becomes 3.
            clone.iEditID = iEditID;
            clone.iEditType = iEditType;
            clone.strTitle = strTitle;
            clone.strCreator = strCreator;
            clone.dtCreated = dtCreated;
            clone.dtModified = dtModified;
            clone.iClipCount = iClipCount;
            clone.iOrderNo = iOrderNo;
            clone.iCustomerID = iCustomerID;
            // Copied here even though serialization leaves it out.
            clone.UserId = UserId;
            clone.iPlayerID = iPlayerID;
            clone.strHyperMedia = strHyperMedia;
            clone.iLocalEditID = iLocalEditID;
            clone.bPublic = bPublic;
            clone.bSubscribed = bSubscribed;
            clone.iEditOrderNo = iEditOrderNo;
            return clone;
        }
        #endregion
    }
}
