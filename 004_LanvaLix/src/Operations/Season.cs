/*
 * A season moniker with optional start, end and archive dates, closed and archived flags, and
 * references to its league and sport.
 */
using System;
using LanvaLix.Operations;

namespace LanvaLix.Operations
{
    public class Season : BasicMoniker
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? Archived { get; set; }

        public bool IsClosed { get; set; }

        public bool IsArchived { get; set; }

        public MonikerRef League { get; set; }

        public DocumentRef Sport { get; set; }
    }
}
