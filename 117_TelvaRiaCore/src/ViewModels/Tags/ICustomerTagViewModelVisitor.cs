/*
 * Visits one customer tag view model together with the container holding it.
 */
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.ViewModels.Tags
{
    public interface ICustomerTagViewModelVisitor
    {
        void Visit(ICustomerTagViewModel tagViewModel, ICustomerTagsContainer parentViewModel);
    }
}
