/*
 * Pairs an edit with its clips as the single object the data processor serializes and
 * deserializes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvaLix.Editor;

namespace Pelberia.Client.Communication.Model
{
    [DataContract]
    public class EditDataModel
    {
        [DataMember]
        public CustomerEdit Edit { get; set; }

        [DataMember]
        public IEnumerable<CustomerClip> Clips { get; set; }
    }
}
