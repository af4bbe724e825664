/*
 * Declares how a customer tag tree is built as read-only collections: its roots, its unexpanded
 * tags, the children of one expanded tag, and percentages for a parent with its children.
 */
using System.Collections.Generic;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    public interface ICustomerTagTreeFactory
    {
        IReadOnlyCollection<ICustomerTagViewModel> BuildExpandedTags(ICustomerTagViewModel customerTagViewModel);
        IReadOnlyCollection<ICustomerTagViewModel> BuildRootTags();
        IReadOnlyCollection<ICustomerTagViewModel> BuildUnexpandedTags();

        void RecalculatePercentages(ICustomerTagViewModel parentViewModel, IReadOnlyCollection<ICustomerTagViewModel> childViewModels);
    }
}
