/*
 * Applies EnumToEnumNameConverter to ReportsViewOption without adding members.
 */
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Converters
{
    public class ReportsViewOptionToStringConverter : EnumToEnumNameConverter<ReportsViewOption>
    {
        
    }
}
