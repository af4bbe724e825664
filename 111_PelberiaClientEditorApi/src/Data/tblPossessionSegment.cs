/*
 * Holds one possession segment record as nine typed values, for data-contract and XML
 * serialization and for data binding through INotifyPropertyChanged. Each public property wraps
 * one private field. Only the setters for the segment number, the two time strings and the URL
 * raise PropertyChanged; the other setters just assign the value.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Pelberia.Client.Editor.Api.Data
{
    /// <summary>
    /// DataContract makes the data-contract serializer write only the members marked DataMember,
    /// which are the nine ordered properties below.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/")]
    public class tblPossessionSegment : SynergySyncable, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Setters do no validation or range checks, so any uint, ushort or byte value is stored as
        /// given.
        /// </summary>
        private uint _iAwareAssetID;

        private uint _iSegmentEventID;

        private ushort _iSegmentEventNo;

        private uint _iGameID;

        /// <summary>
        /// Start and end times are kept as strings, so no parsing or format check happens here, and
        /// null or empty text is stored unchanged.
        /// </summary>
        private string _iStartTime;

        private string _iEndTime;

        private byte _iEncodingSystemID;

        private int _iProfile;

        private string _strUrl;

        
        /// <summary>
        /// Each property uses the same Order value on DataMember and XmlElement, so both
        /// serializers write the elements in the same sequence, 1 to 9. Changing one value without
        /// the other makes the two formats differ.
        /// </summary>
        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public uint iAwareAssetID
        {
            get
            {
                return _iAwareAssetID;
            }
            set
            {
                _iAwareAssetID = value;
            }
        }

        
        [DataMember(Order = 2)]
        [XmlElement(Order = 2)]
        public uint iSegmentEventID
        {
            get
            {
                return _iSegmentEventID;
            }
            set
            {
                _iSegmentEventID = value;
            }
        }

        
        [DataMember(Order = 3)]
        [XmlElement(Order = 3)]
        public ushort iSegmentEventNo
        {
            get
            {
                return _iSegmentEventNo;
            }
            set
            {
                _iSegmentEventNo = value;
                // This name must match the property name exactly, because listeners use the string
                // to find which property changed.
                RaisePropertyChanged("iSegmentEventNo");
            }
        }

        
        [DataMember(Order = 4)]
        [XmlElement(Order = 4)]
        public uint iGameID
        {
            get
            {
                return _iGameID;
            }
            set
            {
                _iGameID = value;
            }
        }

        
        [DataMember(Order = 5)]
        [XmlElement(Order = 5)]
        public string iStartTime
        {
            get
            {
                return _iStartTime;
            }
            set
            {
                _iStartTime = value;
                RaisePropertyChanged("iStartTime");
            }
        }

        
        [DataMember(Order = 6)]
        [XmlElement(Order = 6)]
        public string iEndTime
        {
            get
            {
                return _iEndTime;
            }
            set
            {
                _iEndTime = value;
                RaisePropertyChanged("iEndTime");
            }
        }

        
        [DataMember(Order = 7)]
        [XmlElement(Order = 7)]
        public byte iEncodingSystemID
        {
            get
            {
                return _iEncodingSystemID;
            }
            set
            {
                _iEncodingSystemID = value;
            }
        }

        
        [DataMember(Order = 8)]
        [XmlElement(Order = 8)]
        public int iProfile
        {
            get
            {
                return _iProfile;
            }
            set
            {
                _iProfile = value;
            }
        }

        
        [DataMember(Order = 9)]
        [XmlElement(Order = 9)]
        public string strUrl
        {
            get => _strUrl;
            set
            {
                _strUrl = value;
                RaisePropertyChanged("strUrl");
            }
        }

        
        /// <summary>
        /// IgnoreDataMember and XmlIgnore keep this out of data-contract and XML serialization;
        /// [Serializable] serialization does not honour them.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public object Owner
        {
            get;
            set;
        }

        /// <summary>
        /// Listeners are notified only by the four setters that call RaisePropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when at least one handler is subscribed. With
        /// no subscribers, the null check makes the call do nothing.
        /// </summary>
        protected virtual void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
