/*
 * Header of a saved report filter: name, creator, last update time and group id. The constructor
 * sets all but GroupId, which stays null until assigned.
 */
using System;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class SerializableReportFilterInfo
    {
        public string Name { get; set; }
        public string GroupId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime UpdatedOn { get; set; }

        public SerializableReportFilterInfo(string name, DateTime updatedOn, string createdBy)
        {
            Name = name;
            UpdatedOn = updatedOn;
            CreatedBy = createdBy;
        }
    }
}
