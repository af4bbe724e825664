/*
 * Stands in as the single child of a tag node whose children are not yet built. Its members do
 * nothing, so the factory and view models detect it by type or by IsPlaceholder and skip it.
 */
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Core.Enums;
using TelvaRia.Model.DataFilters.CustomerTag;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
  public class CustomerTagViewModelPlaceholder : ICustomerTagViewModel, ICustomerTagsContainer
  {
    public CustomerTag Model { get => null; set { } }

    public int? PossessionsCount => 0;

    public ICustomerTagViewModel Parent => null;

    public string ToolTipText => string.Empty;

    public bool IsExpanded
    {
      get => false;
      set { }
    }

    public List<ICustomerTagViewModel>? SubTags
    {
      // Each read returns a new empty list, so items added to it are lost.
      get => Enumerable.Empty<ICustomerTagViewModel>().ToList();
      set { }
    }

    public bool IsPlaceholder => true;

    public void SetShowPercentages(bool valueToSet)
    {
    }

    public void SetShowPossessionsCount(bool valueToSet)
    {
    }

    public void SortSubTags(TagSortType? sortType, SortDirection sortDirection)
    {
    }
  }
}
