/*
 * Maps the tag percentage side to a boolean through EnumToBoolConverter, with Defensive standing
 * for true and Offensive for false.
 */
using TelvaRia.Controls.Converters;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.App.Converters
{
    public class TagTypePercentageToBoolConverter : EnumToBoolConverter<TagTypePercentage>
    {
        protected override TagTypePercentage TrueValue => TagTypePercentage.Defensive;
        protected override TagTypePercentage FalseValue => TagTypePercentage.Offensive;
    }
}
