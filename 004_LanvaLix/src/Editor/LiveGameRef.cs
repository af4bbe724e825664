/*
 * Document reference to a live game that also carries its date.
 */
using System;

namespace LanvaLix.Editor {

    public class LiveGameRef : DocumentRef {
        public LiveGameRef() : base() { }

        public DateTime Date { get; set; }
    }

}
