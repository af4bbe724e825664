/*
 * Sets each tag's UsagePercentage to its share of its parent's possessions. It then recurses into
 * the tag's non-placeholder subtags, passing the current tag as their parent.
 */
using Pelberia;
using System.Linq;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.Services.Tags;

public class PrimaryTagsCalculationVisitor : ICustomerTagViewModelVisitor
{
    public void Visit(ICustomerTagViewModel tagViewModel, ICustomerTagsContainer? parentTagViewModel)
    {
        var tagPossessions = tagViewModel.Model.PossessionsCount;
        // The parent's own count is used when it has a value. Otherwise the counts of all its
        // subtags are summed, placeholders included. With no parent the total is 0.
        double parentTagPossessions = parentTagViewModel is not null && parentTagViewModel.PossessionsCount.HasValue
            ? parentTagViewModel.PossessionsCount.Value
            : parentTagViewModel?.SubTags.Sum(childTag => childTag.Model.PossessionsCount) ?? 0;

        // For example, 30 of 120 possessions gives 0.25. A zero total yields 0 instead of
        // dividing.
        tagViewModel.Model.UsagePercentage = parentTagPossessions == 0
            ? 0
            : tagPossessions / parentTagPossessions;

        tagViewModel.SubTags?
            .Where(subTag => !subTag.IsPlaceholder)
            .DoNow(subTag => Visit(subTag, tagViewModel));
    }
}
