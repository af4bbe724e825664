/*
 * Holds two fixed directory names, one for report groups and one for report data.
 */
namespace Pelberia.Baseball.Model.Persistance
{
    public class Directories
    {
        public static readonly string Groups = "BaseballReportGroups";

        public static readonly string Reports = "BaseballReportsData";
    }
}
