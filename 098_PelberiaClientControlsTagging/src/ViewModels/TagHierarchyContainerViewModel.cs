/*
 * Loads the tag hierarchies from a repository once and exposes one view model per hierarchy in
 * TagCategories, built from Clone() results of the stored originals. Reset rebuilds that list from
 * fresh clones and raises a change notification, and the constructor calls it so the list is
 * filled right away.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class TagHierarchyContainerViewModel : ReactiveViewModel
    {
        public static readonly string[] CombineGroups = { "TeamMembers", "Others" };
        private readonly TagHierarchy[] _allOriginalHierarchies;

        private IList<TagHierarchyViewModel> _tagCategories;

        private TagHierarchyContainerViewModel(TagHierarchy[] allHierarchies)
        {
            _allOriginalHierarchies = allHierarchies;
            // Filling TagCategories here means it is never null after construction.
            Reset();
        }

        public IList<TagHierarchyViewModel> TagCategories
        {
            get => _tagCategories;
            set
            {
                _tagCategories = value;
                this.RaisePropertyChanged(nameof(TagCategories));
            }
        }

        public static TagHierarchyContainerViewModel Create(ITagHierarchyRepository tagHierarchyRepository)
        {
            // ToArray materialises the repository result once, so each later Reset clones the same
            // fixed set and does not query the repository again.
            var hierarchies = tagHierarchyRepository.Get().ToArray();
            return new TagHierarchyContainerViewModel(hierarchies);
        }

        public void Reset()
        {
            TagCategories =
                TagHierarchyViewModel.CreateFromModels(_allOriginalHierarchies.Select(h => h.Clone())).ToList();
        }
    }
}
