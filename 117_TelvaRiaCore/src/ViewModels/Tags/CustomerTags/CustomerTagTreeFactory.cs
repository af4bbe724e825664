/*
 * Builds a lazily expanded tree of customer tag view models from a flat collection of tags, each
 * tied to a possession id. The constructor groups the tags by text into aggregated root tags and
 * by possession id into a lookup. A node gets one placeholder child while its possessions hold
 * more tags than its depth. Expanding the node swaps that placeholder for children grouped by
 * text, with texts already on its path left out, sorted by the selection view model's settings. A
 * visitor chosen from the same view model then recomputes the children's percentages.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Core.Enums;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.Games;

using CustomerTag = TelvaRia.Model.DataFilters.CustomerTag.CustomerTag;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
  public class CustomerTagTreeFactory : ICustomerTagTreeFactory
  {
    private readonly IReadOnlyCollection<Model.Games.CustomerTag> _allTags;
    /// <summary>
    /// One aggregated tag per distinct text across all possessions; these become the root nodes.
    /// </summary>
    private readonly IReadOnlyCollection<CustomerTag> _aggregatedPossessionsTags;
    /// <summary>
    /// Keyed by possession id. Every possession id carried by a tag built here must be a key, since
    /// the lookups below index it directly.
    /// </summary>
    private readonly Dictionary<uint, IGrouping<uint, Model.Games.CustomerTag>> _possessionsDictionary;
    private readonly ITagsStateProvider _tagsStateProvider;
    private readonly CustomerTagsSelectionViewModel _selectionViewModel;
    private readonly ICustomerTagVisitorFactory _visitorFactory;

    public CustomerTagTreeFactory(
      IReadOnlyCollection<Model.Games.CustomerTag> allTags,
      CustomerTagsSelectionViewModel selectionViewModel,
      ICustomerTagVisitorFactory visitorFactory,
      ITagsStateProvider tagsStateProvider)
    {
      _allTags = allTags;
      _selectionViewModel = selectionViewModel;
      _visitorFactory = visitorFactory;
      _tagsStateProvider = tagsStateProvider;

      _aggregatedPossessionsTags = _allTags
        .GroupBy(tag => tag.Text)
        .Select(tagsByText => tagsByText.ToCustomerTagData())
        .ToArray();
      
      _possessionsDictionary = _allTags
        .GroupBy(tagPossession => tagPossession.PossessionId)
        .ToDictionary(x => x.Key, x => x);
    }

    public IReadOnlyCollection<ICustomerTagViewModel> BuildRootTags()
    {
      return _aggregatedPossessionsTags.Select(tag => BuildCustomerTagViewModel(tag, null)).ToArray();
    }

    public IReadOnlyCollection<ICustomerTagViewModel>? BuildExpandedTags(ICustomerTagViewModel parentTagViewModel)
    {
      // Only a node that still holds its placeholder is expanded. Otherwise null signals that its
      // children are already built and should stay as they are.
      if (HasPlaceholderChildNode(parentTagViewModel))
      {
        return parentTagViewModel
          .Model.Possessions
          .SelectMany(possessionId => _possessionsDictionary[possessionId])
          .Where(tag => !IsTagTextInRootPath(parentTagViewModel, tag.Text))
          .GroupBy(tag => tag.Text)
          .Select(tagsByText => BuildCustomerTagViewModel(tagsByText.ToCustomerTagData(), parentTagViewModel))
          .SortSubTags(_selectionViewModel.TagSortType, _selectionViewModel.SortDirection)
          .ToArray();
      }

      // no changes return null
      return null;
    }

    public IReadOnlyCollection<ICustomerTagViewModel> BuildUnexpandedTags()
    {
      return new[] { new CustomerTagViewModelPlaceholder() };
    }

    public void RecalculatePercentages(ICustomerTagViewModel parentViewModel, IReadOnlyCollection<ICustomerTagViewModel> childViewModels)
    {
      var calculationVisitor =
          _selectionViewModel.TagTypePercentage == TagTypePercentage.PercentageAmongParentTags
            ? _visitorFactory.CreateParentTagCalculationVisitor()
            : _visitorFactory.CreateSubTagsCalculationVisitor();

      childViewModels
        .Where(subTag => subTag.GetType() != typeof(CustomerTagViewModelPlaceholder))
        .DoNow(tag => calculationVisitor.Visit(tag, parentViewModel));
    }

    private bool IsTagTextInRootPath(ICustomerTagViewModel? tagViewModel, string text)
    {
      if (tagViewModel == null)
      {
        return false;
      }

      return tagViewModel.Model.Text == text || IsTagTextInRootPath(tagViewModel.Parent, text);
    }

    private IReadOnlyCollection<ICustomerTagViewModel>? BuildChildViewModels(CustomerTag tag, ICustomerTagViewModel? parentViewModel)
    {
      var nodeCount = GetNodeDistanceToRoot(parentViewModel);
      // A possession with n tags can fill n levels. For a root tag nodeCount is 0, and a
      // possession with 2 tags gives 2 - 0 > 1, so a placeholder is added. For that tag's child
      // nodeCount is 1, and 2 - 1 is not above 1, so the child is a leaf.
      var hasChildTags = tag
        .Possessions
        .Any(
          possessionId =>
            _possessionsDictionary[possessionId].Count() - nodeCount > 1);

      return hasChildTags
        ? new[] { new CustomerTagViewModelPlaceholder() }
        : null;
    }

    private ICustomerTagViewModel BuildCustomerTagViewModel(CustomerTag tag, ICustomerTagViewModel? parentViewModel)
    {
      return new CustomerTagViewModel(
        BuildChildViewModels(tag, parentViewModel),
        tag,
        BuildToolTip(parentViewModel, tag.Text),
        this,
        parentViewModel,
        _tagsStateProvider);
    }

    private string BuildToolTip(ICustomerTagViewModel? parentViewModel, string currentToolTip)
    {
      if (parentViewModel == null)
      {
        return currentToolTip;
      }

      // Builds the breadcrumb from the parent's full tooltip, for example "A > B" for B under A.
      return parentViewModel.ToolTipText + " > " + currentToolTip;
    }

    /// <summary>
    /// Counts the given node and each of its ancestors: null gives 0 and a root node gives 1.
    /// </summary>
    private int GetNodeDistanceToRoot(ICustomerTagViewModel? parentViewModel)
    {
      var nodeCount = 0;
      var parent = parentViewModel;
      while (parent != null)
      {
        nodeCount++;
        parent = parent.Parent;
      }

      return nodeCount;
    }

    private static bool HasPlaceholderChildNode(ICustomerTagViewModel parentTagViewModel)
    {
      return parentTagViewModel.SubTags.Any(p => p.GetType() == typeof(CustomerTagViewModelPlaceholder));
    }
  }
}
