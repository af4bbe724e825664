/*
 * Maps tag sort types to a boolean through NullableEnumToBoolConverter, with BySelectedPlaytype as
 * true and ByPlayTypeOffense as false.
 */
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.App.Converters
{
    public class TagSortTypeToBoolConverter : NullableEnumToBoolConverter<TagSortType>
    {
        protected override TagSortType TrueValue => TagSortType.BySelectedPlaytype;
        protected override TagSortType FalseValue => TagSortType.ByPlayTypeOffense;
    }
}
