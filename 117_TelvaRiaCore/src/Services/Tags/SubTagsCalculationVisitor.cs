/*
 * Sets each tag's UsagePercentage to its share of the possessions summed over all of its parent's
 * subtags. It then recurses into non-placeholder subtags, with the current tag as their parent.
 */
using Pelberia;
using System.Linq;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.Services.Tags;

public class SubTagsCalculationVisitor : ICustomerTagViewModelVisitor
{
    public void Visit(ICustomerTagViewModel tagViewModel, ICustomerTagsContainer? parentTagViewModel)
    {
        var tagPossessions = tagViewModel.Model.PossessionsCount;
        // The parent's own PossessionsCount is ignored here. For example, siblings with 10 and 30
        // possessions get 0.25 and 0.75.
        double totalPossessions = parentTagViewModel.SubTags.Sum(childTag => childTag.Model.PossessionsCount);
        var parentTagPossessions = totalPossessions != 0 ? totalPossessions : 0;

        tagViewModel.Model.UsagePercentage = parentTagPossessions == 0
            ? 0
            : tagPossessions / parentTagPossessions;

        tagViewModel.SubTags?
            .Where(subTag => !subTag.IsPlaceholder)
            .DoNow(subTag => Visit(subTag, tagViewModel));
    }
}
