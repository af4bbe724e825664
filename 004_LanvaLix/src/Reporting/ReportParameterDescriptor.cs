/*
 * Gives a report parameter's data type and whether the parameter is mandatory.
 */
namespace LanvaLix.Reporting
{
    public class ReportParameterDescriptor
    {
        public ReportParameterDataType Type { get; set; }
        
        public bool Mandatory { get; set; }
    }
}
