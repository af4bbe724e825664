/*
 * Defines result envelopes carrying a success flag and status code, with typed payload variants,
 * and reads them from XML with DataContractSerializer. Each setter stores its value and then
 * raises PropertyChanged with the property's name. Each Deserialize reads a whole XML string under
 * the tempuri.org namespace. The base and generic versions use a reader that checks characters and
 * skips comments, processing instructions and whitespace; the list and collection versions use
 * default reader settings. The base type fixes its root element name, and the others take it from
 * the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Pelberia.Session.WebResult
{
    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/")]
    public class PelberiaWebResult : INotifyPropertyChanged
    {
        /// <summary>
        /// The true initializer applies only to instances made with new. DataContractSerializer
        /// skips constructors and initializers, so a deserialized result whose XML lacks bSuccess
        /// reads false.
        /// </summary>
        private bool _bSuccess = true;
        private int _iStatusCode;

        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public bool bSuccess
        {
            get => _bSuccess;
            set
            {
                _bSuccess = value;
                OnPropertyChanged(@"bSuccess");
            }
        }

        [DataMember(Order = 2)]
        [XmlElement(Order = 2)]
        public int iStatusCode
        {
            get => _iStatusCode;
            set
            {
                _iStatusCode = value;
                OnPropertyChanged(@"iStatusCode");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// With no subscribers the null-conditional makes this a no-op. Derived classes can
        /// override it to observe every property change.
        /// </summary>
        protected virtual void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// With verifyObjectName true, the root element must be PelberiaWebResult in the
        /// tempuri.org namespace, or ReadObject throws SerializationException. Malformed XML throws
        /// XmlException.
        /// </summary>
        public static PelberiaWebResult Deserialize(string xml)
        {
            PelberiaWebResult obj = null;
            using (var stringReader = new System.IO.StringReader(xml))
            using (var reader = XmlReader.Create(stringReader,
                       new XmlReaderSettings
                       {
                           CheckCharacters = true,
                           IgnoreComments = true,
                           IgnoreProcessingInstructions = true,
                           IgnoreWhitespace = true
                       }))
            {
                var ser =
                    new DataContractSerializer(typeof(PelberiaWebResult), "PelberiaWebResult",
                        "http://tempuri.org/");
                obj = (PelberiaWebResult) ser.ReadObject(reader, true);
            }

            return obj;
        }
    }


    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/")]
    public class PelberiaWebResult<T> : PelberiaWebResult
    {
        private T _tPayload;

        /// <summary>
        /// The data contract serializer writes base-class members before derived ones. So this
        /// Order 1 payload still follows bSuccess and iStatusCode.
        /// </summary>
        [DataMember(Order = 1)]
        [XmlElement(Order = 1)]
        public T tPayload
        {
            get => _tPayload;
            set
            {
                _tPayload = value;
                OnPropertyChanged(@"tPayload");
            }
        }

        /// <summary>
        /// rootName lets one generic type read envelopes whose root element is named per payload
        /// type. That name must match exactly, because verifyObjectName is true.
        /// </summary>
        public static PelberiaWebResult<T> Deserialize(string xml, string rootName)
        {
            PelberiaWebResult<T> obj = null;
            using (var stringReader = new System.IO.StringReader(xml))
            using (var reader = XmlReader.Create(stringReader,
                       new XmlReaderSettings
                       {
                           CheckCharacters = true,
                           IgnoreComments = true,
                           IgnoreProcessingInstructions = true,
                           IgnoreWhitespace = true
                       }))
            {
                var ser =
                    new DataContractSerializer(typeof(PelberiaWebResult<T>), rootName,
                        "http://tempuri.org/");
                obj = (PelberiaWebResult<T>) ser.ReadObject(reader, true);
            }

            return obj;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/")]
    public class PelberiaWebResultOfListOfString : PelberiaWebResult
    {
        private System.Collections.Generic.List<string> _tPayload;

        /// <summary>
        /// The item namespace is the one DataContractSerializer uses for string list items, so both
        /// serializers name the items alike.
        /// </summary>
        [DataMember(Order = 1)]
        [XmlArray(Order = 1)]
        [XmlArrayItem(Namespace = "http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
        public System.Collections.Generic.List<string> tPayload
        {
            get => _tPayload;

            set
            {
                _tPayload = value;
                OnPropertyChanged(@"tPayload");
            }
        }

        public static PelberiaWebResultOfListOfString Deserialize(string xml, string rootName)
        {
            PelberiaWebResultOfListOfString obj = null;
            using (System.IO.StringReader stringReader = new System.IO.StringReader(xml))
            using (XmlReader reader = XmlReader.Create(stringReader))
            {
                var ser = new DataContractSerializer(typeof(PelberiaWebResultOfListOfString), rootName,
                    "http://tempuri.org/");
                obj = (PelberiaWebResultOfListOfString) ser.ReadObject(reader, true);
            }

            return obj;
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/")]
    public class PelberiaWebResultOfCollection<T> : PelberiaWebResult
    {
        private System.Collections.ObjectModel.Collection<T> _tPayload;

        [DataMember(Order = 1)]
        [XmlArray(Order = 1)]
        public System.Collections.ObjectModel.Collection<T> tPayload
        {
            get => _tPayload;

            set
            {
                _tPayload = value;
                OnPropertyChanged(@"tPayload");
            }
        }

        /// <summary>
        /// A payload element absent from the XML leaves tPayload null rather than an empty
        /// collection.
        /// </summary>
        public static PelberiaWebResultOfCollection<T> Deserialize(string xml, string rootName)
        {
            PelberiaWebResultOfCollection<T> obj = null;
            using (System.IO.StringReader stringReader = new System.IO.StringReader(xml))
            using (XmlReader reader = XmlReader.Create(stringReader))
            {
                var ser = new DataContractSerializer(typeof(PelberiaWebResultOfCollection<T>), rootName,
                    "http://tempuri.org/");
                obj = (PelberiaWebResultOfCollection<T>) ser.ReadObject(reader, true);
            }

            return obj;
        }
    }
}
