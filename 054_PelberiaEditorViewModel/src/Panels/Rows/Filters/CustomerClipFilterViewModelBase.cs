/*
 * Base for clip filters that hold a reserved flagged-clips entry keyed by FlaggedClipsKey. The
 * entry stays in AllValues but is removed from SelectableValues, so subclasses read its state
 * separately from the ordinary values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

public abstract class CustomerClipFilterViewModelBase : EventTagFilterViewModel
{
    public const string FlaggedClipsKey = "_FlaggedClips_";

    public override IEnumerable<CollectionFilterValue> SelectableValues => base.SelectableValues.Where(filter => (filter.Value as string) != FlaggedClipsKey);

    protected FilterSelectionState GetFlaggedClipsSelectionState()
    {
        // First throws if no value with FlaggedClipsKey is in AllValues, so a FlaggedClipsValue
        // must be present before this is called.
        return AllValues.First(v => (v.Value as string) == FlaggedClipsKey).State;
    }

    /// <summary>
    /// Ignores the flagged-clips entry and reports whether any remaining value has a state other
    /// than None.
    /// </summary>
    public bool IsOtherThanFilterFlaggedClipsSelected => AllValues.Where(v => (v.Value as string) != FlaggedClipsKey).Any(v => v.State != FilterSelectionState.None);

    protected CustomerClipFilterViewModelBase(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider) 
        : base(source, propertyName, filterOptionsProvider)
    {
    }

    protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
    {
        object[] propertyValues = GetValuesForItem(item);
        // Each filter value is tested against all of the item's property values with
        // HasSameValue(pv, true), and Conforms combines those per-value results according to the
        // operator option.
        return filterValues.Conforms(option, fv => propertyValues.Any(pv => fv.HasSameValue(pv, true)));
    }

    protected class FlaggedClipsValue : CollectionFilterValue
    {
        public FlaggedClipsValue() : base(FlaggedClipsKey)
        {
            IsAlwaysAvailable = true;
            IsFixed = true;
        }

        public override string DisplayValue => "Flagged clips only";
    }
}
