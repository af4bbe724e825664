/*
 * Resolves the defense half-court tag view models from the Splat service locator and returns them
 * as an array.
 */
using System.Collections.Generic;
using System.Linq;
using Splat;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt
{
    public interface IDefenseHalfCourtTagsViewModelFactory
    {
        IReadOnlyCollection<ITagsViewModel<IDataFilter>> GetTagViewModels();
    }
    
    public class DefenseHalfCourtTagsViewModelFactory : IDefenseHalfCourtTagsViewModelFactory
    {
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> GetTagViewModels()
        {
            // Asks the locator for one service registered as an enumerable of the tag view model
            // interface.
            var tagsViewModels = GetFromContainer<IEnumerable<IDefenseHalfCourtTagsViewModel<IDataFilter>>>();
            // Copies the resolved sequence into an array, so callers get a fixed collection.
            return tagsViewModels.ToArray();
        }

        private T GetFromContainer<T>() => Locator.Current.GetService<T>();
    }
}
