/*
 * Resolves the registered collection of play type tag view models from the Splat service locator
 * and returns it as an array.
 */
using TelvaRia.Model.DataFilters;
using Splat;
namespace TelvaRia.Core.ViewModels.Tags.PlayTypes
{
    public class PlayTypesTagsViewModelFactory : IPlayTypesTagsViewModelFactory
    {
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> GetPlayTypeTagViewModels()
        {
            // The selection view model starts on the first element of this array.
            return GetFromContainer<IEnumerable<IPlayTypeTagsViewModel<IDataFilter>>>().ToArray();
        }

        private T GetFromContainer<T>()
        {
            return Locator.Current.GetService<T>();
        }
    }
}
