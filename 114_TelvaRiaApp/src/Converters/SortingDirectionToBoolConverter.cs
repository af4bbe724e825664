/*
 * Maps sort direction to a boolean through EnumToBoolConverter, with Asc standing for true and
 * Desc for false.
 */
using TelvaRia.Controls.Converters;
using TelvaRia.Core.Enums;

namespace TelvaRia.App.Converters
{
    public class SortingDirectionToBoolConverter : EnumToBoolConverter<SortDirection>
    {
        protected override SortDirection TrueValue => SortDirection.Asc;
        protected override SortDirection FalseValue => SortDirection.Desc;
    }
}
