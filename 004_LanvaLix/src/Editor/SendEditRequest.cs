/*
 * Sends an edit, along with a list of clip references, to a list of target customers.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor {

    public class SendEditRequest {
        public DocumentRef Edit { get; set; }
        public List<Security.UserRef> TargetCustomers { get; set; }
        public List<DocumentRef> Clips { get; set; }
    }

}
