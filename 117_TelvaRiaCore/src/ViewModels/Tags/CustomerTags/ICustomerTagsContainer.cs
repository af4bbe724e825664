/*
 * Gives any holder of customer tags its sub tag list and optional possession count.
 */
using System.Collections.Generic;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    public interface ICustomerTagsContainer
    {
        List<ICustomerTagViewModel> SubTags { get; }
        int? PossessionsCount { get; }
    }
}
