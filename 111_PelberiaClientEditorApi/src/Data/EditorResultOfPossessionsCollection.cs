/*
 * The playlist reply type adds two lists to EditorResult and parses itself from XML with the data
 * contract serializer. Deserialize skips comments, processing instructions and whitespace while
 * reading, and it turns any failure into a result with bSuccess false instead of throwing.
 */
namespace Pelberia.Client.Editor.Api.Data {
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The service's playlist reply: the result status with the possessions and their segments.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class EditorResultOfPossessionsCollection : EditorResult {

        /// <summary>
        /// The Order values put these elements after the base type's members, and the data contract
        /// serializer reads the elements in this order.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public List<tblPossessions> Possessions { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public List<tblPossessionSegment> Segments { get; set; }

        public static new EditorResultOfPossessionsCollection Deserialize(string xml) {
            EditorResultOfPossessionsCollection res = null;

            try {
                using (StringReader strreader = new StringReader(xml))
                using (var xmlreader = System.Xml.XmlReader.Create(strreader,
                    new System.Xml.XmlReaderSettings {
                        CheckCharacters = true,
                        IgnoreComments = true,
                        IgnoreProcessingInstructions = true,
                        IgnoreWhitespace = true
                    })) {
                    // The root element must be named EditorResultOfPossessionsCollection in this
                    // namespace, and passing true to ReadObject checks that before reading.
                    var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(EditorResultOfPossessionsCollection), "EditorResultOfPossessionsCollection", "http://tempuri.org/");
                    res = (EditorResultOfPossessionsCollection)serializer.ReadObject(xmlreader, true);
                }

                return res;
            } catch {
                // For example, a null xml makes the StringReader throw, and the caller then gets a
                // new object with bSuccess false and both lists left null.
                if (res == null) {
                    res = new EditorResultOfPossessionsCollection();
                }
                res.bSuccess = false;
                return res;
            }
        }
    }
}
