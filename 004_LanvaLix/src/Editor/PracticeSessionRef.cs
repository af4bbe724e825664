/*
 * Document reference to a practice session with its title and date; the constructors accept
 * nothing, an id only, or an id with a title and date.
 */
using System;

namespace LanvaLix.Editor {

    public class PracticeSessionRef : DocumentRef {
        public PracticeSessionRef() { }

        public PracticeSessionRef(string id) : base(id) { }

        public PracticeSessionRef(string id, string title, DateTime date) : base(id) {
            Title = title;
            Date = date;
        }

        public DateTime Date { get; set; }
        public string Title { get; set; }
    }

}
