using DynamicData;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.CustomerTag;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using static System.Collections.Specialized.BitVector32;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    /// <summary>
    /// Ordering choices for sub tags; SortSubTags also takes a nullable value of this type.
    /// </summary>
    public enum TagSortType
    {
        Alphabetical,
        Date,
        BySelectedPlaytype,
        ByPlayTypeOffense
    }

    /// <summary>
    /// Tells whether a percentage refers to a primary tag or a sub tag.
    /// </summary>
    public enum TagTypePercentage
    {
        Primary,
        Sub,

        // The percentage among the parent (primary) tags, as the percentage views name it.
        ToParent = Primary,
        PercentageAmongParentTags = Primary,
        Offensive = Sub + 1,
        Defensive
    }
}

namespace TelvaRia.Core.ViewModels.Tags
{
    /// <summary>
    /// Loads and exposes customer tags for a filter; it is disposable, so the owner must dispose
    /// it.
    /// </summary>
    public interface ICustomerTagsSelectionViewModel : IDisposable
    {
        #region Public API
        /// <summary>
        /// This is an optional external filter that can be applied to the tags. 
        /// It is used to filter tags that are not relevant to the current context.
        /// </summary>
        Func<TelvaRia.Model.Games.CustomerTag, bool> ExternalFilter { get; set; }

        /// <summary>
        /// Possession event ids gathered from the loaded tags.
        /// </summary>
        IReadOnlyCollection<uint> AllPossessionEventsIds { get; }

        /// <summary>
        /// The type that the factory receives when creating this view model.
        /// </summary>
        Type CacheSyncToken { get; set; }

        /// <summary>
        /// Stops a tag load that is in progress.
        /// </summary>
        void CancelLoadTags();

        /// <summary>
        /// By default a cancelled load does not throw; pass true for rethrowOnCancel to get the
        /// cancellation.
        /// </summary>
        Task OnNavigatedTo(ICompositeFilter filter, ViewMode viewMode, bool rethrowOnCancel = false);
        List<ICustomerTagViewModel> SubTags { get; }
        #endregion
    }
}
