/*
 * Holds a success flag and a status code for an editor result, and raises PropertyChanged whenever
 * either one is set. It also rebuilds a result from XML through the data contract serializer.
 * Deserialize never lets an exception escape; any failure while reading comes back as an object
 * whose bSuccess is false.
 */
namespace Pelberia.Client.Editor.Api.Data {
    using System;
    using System.IO;
    
    /// <summary>
    /// Editor class used for passing object passed to editor
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class EditorResult : System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Objects built with the constructor start as successful until something sets this to
        /// false.
        /// </summary>
        private bool _bSuccess = true;

        private int _iStatusCode = 0;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool bSuccess {
            get {
                return this._bSuccess;
            }
            set {
                this._bSuccess = value;
                this.RaisePropertyChanged("bSuccess");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int iStatusCode {
            get {
                return this._iStatusCode;
            }
            set {
                this._iStatusCode = value;
                this.RaisePropertyChanged("iStatusCode");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the event only when at least one handler is attached, passing the name each
        /// setter supplies, e.g. "bSuccess".
        /// </summary>
        protected virtual void RaisePropertyChanged(string property) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Deserializes the specified XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>EditorResult.</returns>
        public static  EditorResult Deserialize(string xml) {
            EditorResult res = null;

            try {
                using (StringReader strreader = new StringReader(xml))
                using (var xmlreader = System.Xml.XmlReader.Create(strreader, 
                    new System.Xml.XmlReaderSettings {
                        CheckCharacters = true,
                        IgnoreComments = true,
                        IgnoreProcessingInstructions = true,
                        IgnoreWhitespace = true
                    })) {
                    // The root must be EditorResult in the tempuri namespace; passing true to
                    // ReadObject makes it check that name and throw on a mismatch.
                    var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(EditorResult), "EditorResult", "http://tempuri.org/");
                    res = (EditorResult)serializer.ReadObject(xmlreader, true);
                }

                return res;
            } catch {
                // A failed read keeps no partial object, so a new result marked unsuccessful is
                // returned; callers test bSuccess instead of catching exceptions.
                if (res == null) {
                    res = new EditorResult();
                }
                res.bSuccess = false;
                return res;
            }
        }
    }
}
