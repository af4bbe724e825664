/*
 * Practice session with a title, a date, an unsigned order, a folder reference and the id of its
 * edit.
 */
using System;

namespace LanvaLix.Editor {

    public sealed class PracticeSession : ApiEntity {
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public uint Order { get; set; }
        public DocumentRef Folder { get; set; }
        public string EditId { get; set; }
    }

}
