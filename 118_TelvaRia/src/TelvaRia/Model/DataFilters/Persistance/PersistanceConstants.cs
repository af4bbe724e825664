/*
 * Directory names for stored report groups and report data, with a legacy name kept for each.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PersistanceConstants
    {
        public static readonly string GroupsDirectory = "BasketballReportGroups";
        public static readonly string ReportsDirectory = "BasketballReportsData";
        public static readonly string LegacyReportsDirectory = "TaggingReport";
        public static readonly string LegacyReportsGroupsDirectory = "TaggingReportGroups";
    }
}
