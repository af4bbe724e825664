/*
 * Carries serialized payloads in a pair of string maps that share keys: Data holds the JSON text
 * and Metadata holds the full type name needed to read it back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelberia.Client.Communication.Model
{
    [DataContract]
    public class DataContext
    {
        [DataMember]
        public Dictionary<string, string> Data { get; set; }

        [DataMember]
        public Dictionary<string, string> Metadata { get; set; }

        public DataContext()
        {
            Data = new Dictionary<string, string>();
            Metadata = new Dictionary<string, string>();
        }
    }
}
