/*
 * Identifies a record in an outside data source by the source's type and its value, stamped with
 * when the link was last updated.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public class ExternalSourceId
    {
        /// <summary>
        /// Stamps the link with DateTime.Now, which is local time, not UTC.
        /// </summary>
        public ExternalSourceId(ExternalSourceType type, string value) : this(type, value, DateTime.Now)
        {
        }
        public ExternalSourceId(ExternalSourceType type, string value, DateTime updated)
        {
            this.Type = type;
            this.Value = value;
            this.Updated = updated;
        }
        public ExternalSourceType Type { get; }

        /// <summary>
        /// Type is fixed at construction and Value cannot be changed from outside the class, but
        /// Updated stays publicly settable so the timestamp can be refreshed.
        /// </summary>
        public string Value { get; private set; }

        public DateTime Updated { get; set; }
    }
}
