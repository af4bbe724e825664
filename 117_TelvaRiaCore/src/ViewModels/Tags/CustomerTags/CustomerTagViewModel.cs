/*
 * Represents one node of the customer tag tree, holding its aggregated tag, breadcrumb tooltip,
 * parent and a mutable sub tag list. A node built with sub tags watches IsExpanded. Expanding asks
 * the tree factory for real children, and collapsing reuses the current list. Whenever a new list
 * results, the node replaces its sub tags, has the factory recompute their percentages and
 * announces them through the tags state provider. Display flags set through the Set methods
 * cascade down every non-placeholder descendant.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq;

using DynamicData;

using ReactiveUI;

using TelvaRia.Core.Enums;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.Extensions;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
  public class CustomerTagViewModel : ViewModelBase<CustomerTag>, ICustomerTagViewModel, ICustomerTagsContainer
  {
    private ITagsStateProvider _tagsStateProvider;
    private bool _isExpanded;
    private bool _showPossessionsCount;
    private bool _showPercentages;

    private List<ICustomerTagViewModel>? _subTags;

    public CustomerTagViewModel(
      IReadOnlyCollection<ICustomerTagViewModel>? subTagViewModels,
      CustomerTag tag,
      string toolTip,
      ICustomerTagTreeFactory treeFactory,
      ICustomerTagViewModel? parent,
      ITagsStateProvider tagsStateProvider)
      : base(tag)
    {
      _tagsStateProvider = tagsStateProvider;
      SubTags = subTagViewModels?.ToList();
      ToolTipText = toolTip;
      Parent = parent;
      ShowPossessionsCount = true;
      ShowPercentages = true;
      _isExpanded = false;

      // Leaf nodes get null sub tags and never subscribe, so toggling their expansion has no
      // effect.
      if (SubTags != null)
      {
        // WhenAnyValue also emits the current false value when subscribing, so the collapse branch
        // runs once during construction.
        this.WhenAnyValue(p => p.IsExpanded)
          .SafeSubscribe(isExpanded =>
          {
            IReadOnlyCollection<ICustomerTagViewModel>? newSubTagViewModels;
            if (!isExpanded)
            {
              // A copy is needed because the list assigned here is cleared below before being
              // refilled from it.
              var list = SubTags.ToList();
              newSubTagViewModels = list;
            }
            else
            {
              // Returns null once the placeholder is gone, so expanding again keeps the children
              // already built.
              newSubTagViewModels = treeFactory.BuildExpandedTags(this);
            }

            if (newSubTagViewModels != null)
            {
              SubTags.Clear();
              SubTags.AddRange(newSubTagViewModels);

              treeFactory.RecalculatePercentages(this, SubTags);
              _tagsStateProvider.NewCustomerTagsAddedToTree.Send(newSubTagViewModels);
            }
          });
      }
    }

    public int? PossessionsCount => Model.PossessionsCount;

    public List<ICustomerTagViewModel>? SubTags
    {
      get => _subTags;
      set
      {
        this.RaiseAndSetIfChanged(ref _subTags, value);
      }
    }

    public string ToolTipText { get; private set; }

    public ICustomerTagViewModel? Parent { get;  }

    public bool ShowPercentages
    {
      get => _showPercentages;
      set
      {
        this.RaiseAndSetIfChanged(ref _showPercentages, value);
      }
    }

    public bool ShowPossessionsCount
    {
      get => _showPossessionsCount;
      set
      {
        this.RaiseAndSetIfChanged(ref _showPossessionsCount, value);
      }
    }

    public bool IsExpanded
    {
      get => _isExpanded;
      set
      {
        this.RaiseAndSetIfChanged(ref _isExpanded, value);
      }
    }

    public bool IsPlaceholder => false;

    public void SetShowPercentages(bool valueToSet)
    {
      ShowPercentages = valueToSet;
      var children = SubTags;
      if (children is null)
        return;
      
      // Recurses through the tree, skipping placeholders, which have nothing to show.
      children
        .Where(vm => !vm.IsPlaceholder)
        .DoNow(vm => vm.SetShowPercentages(valueToSet));
    }

    public void SetShowPossessionsCount(bool valueToSet)
    {
      ShowPossessionsCount = valueToSet;
      var children = SubTags;
      if (children is null)
        return;
      
      children
        .Where(vm => !vm.IsPlaceholder)
        .DoNow(vm => vm.SetShowPossessionsCount(valueToSet));
    }

    public void SortSubTags(TagSortType? sortType, SortDirection sortDirection)
    {
      // ToList materialises the sorted copy before SubTags is cleared; placeholders are left out
      // of it.
      var list = SubTags
        .Where(vm => !vm.IsPlaceholder)
        .SortSubTags(sortType, sortDirection)
        .ToList();

      SubTags.Clear();
      SubTags.AddRange(list);
    }
  }
}
