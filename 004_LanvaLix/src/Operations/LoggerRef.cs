/*
 * Lightweight reference to a logger that takes identity, name, username, group, tags, state,
 * country, active flag and source from a full Logger document through an implicit conversion.
 */
using LanvaLix.Payroll.Annotation;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class LoggerRef : DocumentRef
    {
        public string Last { get; set; }

        public string First { get; set; }

        public string Username { get; set; }

        public uint LoggerGroup { get; set; }

        public HashSet<string> Tags { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public bool Active { get; set; }

        public LoggerSourceEnum LoggerSource { get; set; }

        /// <summary>
        /// Lets a Logger be assigned wherever a LoggerRef is expected; a null document gives a null
        /// reference instead of throwing.
        /// </summary>
        public static implicit operator LoggerRef(Logger document)
        {
            if (document is null)
            {
                return null;
            }

            // Tags is assigned by reference, so the new LoggerRef and the document share one
            // HashSet, and a change made through either shows in both.
            return new LoggerRef()
            {
                Id = document.Id,
                Iid = document.Iid,
                Last = document.Last,
                First = document.First,
                Username = document.Username,
                LoggerGroup = document.LoggerGroup,
                Tags = document.Tags,
                State = document.State,
                Country = document.Country,
                Active = document.Active,
                LoggerSource = document.LoggerSource
            };
        }
    }
}
