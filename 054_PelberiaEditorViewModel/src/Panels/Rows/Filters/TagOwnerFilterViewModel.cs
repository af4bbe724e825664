using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

/// <summary>
/// Filters clips by who owns their tags: each user of a user tag, and one value for the tags the
/// service itself owns (offered only while the timeline's perspective enables it).
/// </summary>
public class TagOwnerFilterViewModel : PropertyFilterViewModel
{
    public const string SynergyOwnedTagsValue = "_SynergyOwnedTags_";

    public TagOwnerFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider)
        : base(source, propertyName, filterOptionsProvider)
    {
    }

    public bool IsSynergyTagsOwnerEnabled { get; set; } = true;

    protected override IEnumerable GetDistinctValues()
    {
        if (IsSynergyTagsOwnerEnabled)
        {
            yield return new CustomDisplayCollectionFilterValue(SynergyOwnedTagsValue, "Pelberia") { Order = 0 };
        }

        var index = 1;
        var users = Source.OfType<CustomerClipRowBaseViewModel>()
            .SelectMany(x => x.Tags)
            .Where(x => x.IsUserTag && x.User?.Id is not null)
            .Select(x => x.User)
            .GroupBy(x => x.Id)
            .Select(x => (Id: x.Key, Name: x.First().ToUserFullName()))
            .OrderBy(x => x.Name);
        foreach (var (id, name) in users)
        {
            yield return new CustomDisplayCollectionFilterValue(id, name) { Order = index++ };
        }
    }

    protected override object?[] GetValuesForItem(object item) =>
        item is CustomerClipRowBaseViewModel clip ? GetOwners(clip).ToArray<object?>() : [];

    protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
    {
        var owners = GetValuesForItem(item);
        return filterValues.Conforms(option, value => owners.Any(owner => value.HasSameValue(owner)));
    }

    /// <summary>
    /// A user tag belongs to its user; any other tag to the service.
    /// </summary>
    private static IEnumerable<string> GetOwners(CustomerClipRowBaseViewModel clip) =>
        clip.Tags.Select(x => x.IsUserTag && x.User?.Id is not null ? x.User.Id : SynergyOwnedTagsValue).Distinct();
}
