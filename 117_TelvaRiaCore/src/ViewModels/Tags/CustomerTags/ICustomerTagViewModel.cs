/*
 * Describes one node of the customer tag tree: its parent, its customer tag model, its tooltip,
 * its expansion and placeholder state, and the calls that sort its sub tags and toggle percentage
 * and possession count display.
 */
using System.Reactive;
using System.Runtime.CompilerServices;
using DynamicData;
using ReactiveUI;
using TelvaRia.Core.Enums;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.CustomerTag;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    /// <summary>
    /// Inheriting the container contract gives each node its own SubTags and PossessionsCount, so
    /// nodes nest to any depth.
    /// </summary>
    public interface ICustomerTagViewModel : ICustomerTagsContainer
    {
        ICustomerTagViewModel Parent { get; }

        CustomerTag Model { get; set; }

        string ToolTipText { get; }

        // UI
        bool IsExpanded { get; set; }
        bool IsPlaceholder { get; }

        #region References

        // Commands
        void SortSubTags(TagSortType? sortType, SortDirection sortDirection);
        void SetShowPercentages(bool valueToSet);
        void SetShowPossessionsCount(bool valueToSet);

        #endregion References
    }
}
